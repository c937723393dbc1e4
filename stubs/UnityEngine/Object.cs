// Stand-in for the Unity engine (not Unity itself): the scene objects and components that the
// game's scripts use, with Unity's messages sent by Host.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything in the scene; like Unity, an object reads as false when it is null.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        /// <summary>
        /// Takes a GameObject out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                gameObject.transform.SetParent(null);
                Host.Roots.Remove(gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.Roots.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Sends OnEnable or OnDisable to the behaviours whose activity this changes.
        /// </summary>
        public void SetActive(bool value)
        {
            List<MonoBehaviour> before = Host.ActiveBehaviours(this);
            active = value;
            Host.ActivityChanged(before, Host.ActiveBehaviours(this));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(component => component.GetType().Name == type);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Host.ComponentAdded(component);
            return component;
        }

        /// <summary>
        /// Active objects only, in scene order.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.Objects.Where(item => item.tag == tag && item.activeInHierarchy).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform value)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            Host.Roots.Remove(gameObject);
            parent = value;
            if (value != null)
            {
                value.children.Add(this);
            }
            else
            {
                Host.Roots.Add(gameObject);
            }
        }

        /// <summary>
        /// Finds a descendant by a path of names such as "Panel/Text", inactive ones too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Base of the game's scripts; Host finds their Awake, OnEnable, Start, Update, OnGUI and
    /// OnDisable by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awake;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.Run(routine);
        }
    }
}
