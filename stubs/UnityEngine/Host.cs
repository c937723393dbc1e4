// Stand-in for the Unity engine (not Unity itself): the host's side of the player loop, which
// Unity runs from its scene file. The example and the tests build the scene, start it, step
// frames, click objects and quit through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<IEnumerator> Coroutines = new List<IEnumerator>();
        private static bool running;

        internal static bool MouseDown { get; private set; }

        /// <summary>
        /// Every object of the scene, in scene order.
        /// </summary>
        public static List<GameObject> Objects
        {
            get { return Roots.ToList().SelectMany(Tree).ToList(); }
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            for (int i = 0; i < root.transform.childCount; i++)
            {
                foreach (GameObject child in Tree(root.transform.GetChild(i).gameObject))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Empties the scene and sets persistentDataPath, before a scene is built.
        /// </summary>
        public static void Reset(string dataPath)
        {
            Roots.Clear();
            Coroutines.Clear();
            running = false;
            MouseDown = false;
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.readFrom = null;
            EventSystem.current = new EventSystem();
        }

        /// <summary>
        /// Awake and OnEnable, once the whole scene is built.
        /// </summary>
        public static void StartScene()
        {
            running = true;
            ActivityChanged(new List<MonoBehaviour>(), Live());
        }

        /// <summary>
        /// One frame: Start where it is due, Update, the coroutines whose operation is done, OnGUI.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Live().Where(item => !item.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Live().Where(item => item.started))
            {
                Send(behaviour, "Update");
            }
            foreach (IEnumerator routine in Coroutines.ToList())
            {
                AsyncOperation operation = routine.Current as AsyncOperation;
                if (operation == null || operation.isDone)
                {
                    Coroutines.Remove(routine);
                    Run(routine);
                }
            }
            foreach (MonoBehaviour behaviour in Live().Where(item => item.started))
            {
                Send(behaviour, "OnGUI");
            }
            MouseDown = false;
        }

        /// <summary>
        /// Selects the object and presses the mouse for the next frame; false, as in Unity, when it
        /// can't be clicked: hidden, or a Button that isn't interactable.
        /// </summary>
        public static bool Click(GameObject target)
        {
            Button button = target.GetComponent<Button>();
            if (!IsVisible(target) || (button != null && !button.interactable))
            {
                return false;
            }
            EventSystem.current.currentSelectedGameObject = target;
            MouseDown = true;
            return true;
        }

        /// <summary>
        /// Active, and under no disabled Canvas.
        /// </summary>
        public static bool IsVisible(GameObject target)
        {
            for (Transform item = target.transform; item != null; item = item.parent)
            {
                Canvas canvas = item.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
            }
            return target.activeInHierarchy;
        }

        /// <summary>
        /// OnDisable on every component, as at the end of the game.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Live())
            {
                Send(behaviour, "OnDisable");
            }
            running = false;
        }

        internal static void Run(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    Coroutines.Add(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static List<MonoBehaviour> ActiveBehaviours(GameObject root)
        {
            return Tree(root).Where(item => item.activeInHierarchy).SelectMany(item => item.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && component.gameObject.activeInHierarchy)
            {
                ActivityChanged(new List<MonoBehaviour>(), new List<MonoBehaviour>() { behaviour });
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable on the behaviours that became active, OnDisable on those that
        /// stopped being active.
        /// </summary>
        internal static void ActivityChanged(List<MonoBehaviour> before, List<MonoBehaviour> after)
        {
            if (!running)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in after.Except(before).Where(item => item.enabled))
            {
                if (!behaviour.awake)
                {
                    behaviour.awake = true;
                    Send(behaviour, "Awake");
                }
                Send(behaviour, "OnEnable");
            }
            foreach (MonoBehaviour behaviour in before.Except(after).Where(item => item.enabled))
            {
                Send(behaviour, "OnDisable");
            }
        }

        private static List<MonoBehaviour> Live()
        {
            return Roots.ToList().SelectMany(ActiveBehaviours).Where(item => item.enabled).ToList();
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
