// Stand-in for the Unity engine (not Unity itself): the plain components and assets that the
// game's scripts use.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Only records the value; unlike Unity's Animator, nothing reads these parameters, so no
        /// animation ever plays.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    /// <summary>
    /// Plays nothing; it only remembers whether it is playing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }

        public override string ToString()
        {
            return text;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Has no members here; Unity's SceneManager loads and switches scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}
