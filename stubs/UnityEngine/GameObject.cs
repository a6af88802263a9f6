// Stand-in for UnityEngine.GameObject: components, active state and hierarchy lookups. Where a
// scene or prefab would have held an object or component that the code looks up, a blank one is
// created on first request (DESIGN.md).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        /// <summary>Made by Transform.Find and not used yet: a test against null finds nothing there (Object.Absent).</summary>
        internal bool provisional;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObjectRef = this;
            this.components.Add(transform);
            isAsset = Engine.creatingAsset;
            if (!isAsset) Engine.rootTransforms.Add(transform);
            foreach (Type t in components) AddComponent(t, true);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            provisional = false;
            if (activeSelfValue == value) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            activeSelfValue = value;
            if (isAsset || destroyed || !parentActive) return;
            if (value) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, false);
        }

        /// <summary>fill: the component stands in for one the scene or prefab carries, so its null fields get what the prefab would hold; one the code adds keeps them null, as in Unity.</summary>
        internal Component AddComponent(Type componentType, bool fill)
        {
            provisional = false;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            if (fill) Engine.FillSerializedFields(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            provisional = false;
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !destroyed) return AddComponent(type, true);
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>None in the hierarchy: the object itself gets it, as GetComponent gives one.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            return found != null ? found : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isAsset) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponents<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// An active object by name or by path ("Root/Child"); a blank active root is created on
        /// first request where the scene would have held one.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            if (parts.Length == 1)
            {
                return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? new GameObject(name);
            }
            GameObject root = Engine.rootTransforms.Select(t => t.gameObject).FirstOrDefault(g => !g.destroyed && g.name == parts[0] && g.activeSelf) ?? new GameObject(parts[0]);
            return root.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
        }
    }
}
