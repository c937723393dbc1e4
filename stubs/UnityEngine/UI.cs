// Stand-in for the Unity engine (not Unity itself): the UI components and the event system that
// the game's scripts use; the host's click selects an object.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color32 color;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color32 color;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; internal set; }

        public GameObject currentSelectedGameObject { get; internal set; }

        public bool IsPointerOverGameObject()
        {
            return Host.MouseDown;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return Host.MouseDown;
        }
    }
}
