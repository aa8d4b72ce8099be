// A plain stand-in of the Unity engine, not the engine: objects, components, transforms and
// behaviours, with only the members that the game's scripts, LeanTween and the host call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Keeps the object, and so its children, when a scene is loaded.
        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component
        {
            return GameObject.all.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        // True once a scene load has dropped the object, as a destroyed object compares to null in
        // the engine.
        public bool destroyed { get; internal set; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool Kept => kept || (transform.parent != null && transform.parent.gameObject.Kept);

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;

            if (!was && activeInHierarchy)
            {
                Enable();
            }
        }

        // Runs OnEnable on this object and on its descendants that are now active.
        void Enable()
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                behaviour.Call("OnEnable");
            }

            foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf).ToArray())
            {
                child.gameObject.Enable();
            }
        }

        public T GetComponent<T>() where T : Component => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);

            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Call("OnEnable");
            }

            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        // The components of this object and of its descendants, active ones only.
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            if (!gameObject.activeInHierarchy)
            {
                return new T[0];
            }

            return gameObject.GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        // Kept as set: the stand-in does no hierarchy math.
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    // Run as the engine runs it: OnEnable each time it becomes active, Start once before its first
    // Update, Update every frame while enabled and active, each a method found by name.
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal bool running => enabled && !gameObject.destroyed && gameObject.activeInHierarchy;

        internal void Call(string method)
        {
            GetType().GetMethod(method , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this , null);
        }

        public void Invoke(string methodName , float time)
        {
            Engine.invokes.Add((this , methodName , Time.time + time));
        }

        // Runs the routine to its first yield now, and on from there in later frames.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this , steps = routine });
        }
    }
}
