// Stand-in for Unity's player loop. Engine.Step advances one frame of simulated time and runs
// the MonoBehaviour messages, Invoke calls and coroutines in Unity's order; the host calls it in a
// loop and tests call it directly. Nothing waits on the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Advanced by the simulated frame time in Step, while Unity's realtimeSinceStartup follows
        /// the real clock whatever the frame rate.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// There is no range check here, so any value is stored, where Unity refuses a negative
        /// timeScale and logs an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
    }

    public static class Engine
    {
        internal static readonly List<Transform> rootTransforms = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool creatingAsset;
        internal static string pendingScene;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        /// <summary>Runs one frame of deltaTime seconds (the game's target is 30 frames a second).</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            // Unlike Unity, no Time.maximumDeltaTime cap applies, so a long step gives an equally
            // long deltaTime: Step(2f) at timeScale 1 moves Time.time by 2 seconds.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (Behaviour b in Live().Where(b => !b.started).ToList())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
            // No FixedUpdate is ever sent and no physics step runs, unlike Unity's loop, which
            // calls FixedUpdate on its fixed timestep before Update.
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            // OnGUI runs once a frame here, while Unity calls it once for each GUI event, at least
            // a layout and a repaint pass, so a script that counts OnGUI calls sees fewer here.
            Broadcast("OnGUI");
            GUILayout.EndFrame();
            RunCoroutines(true);
            Input.EndFrame();
            if (pendingScene != null) SceneManagement.SceneManager.Load();
            // After the load, so that an object a new scene's Awake destroys is gone before its Start.
            foreach (var d in pendingDestroys.Where(d => d.Value <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        /// <summary>Sends OnApplicationQuit to every live MonoBehaviour, as Unity does on exit.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                Send(b, "OnApplicationQuit");
            }
        }

        /// <summary>Destroys every object and clears the loop's state (used between tests).</summary>
        public static void Reset()
        {
            foreach (Transform t in rootTransforms.ToList()) DestroyNow(t.gameObject);
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            Resources.Clear();
            Input.EndFrame();
            Time.timeScale = 1f;
        }

        /// <summary>Every scene object, depth first in sibling order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (Transform t in rootTransforms.ToList()) Walk(t, list);
            return list;
        }

        static void Walk(Transform t, List<GameObject> list)
        {
            if (t.destroyed) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToList()) Walk(c, list);
        }

        static IEnumerable<Behaviour> Live()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in Live().ToList())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, message);
            }
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a method by name, as Unity's messages, Invoke and StartCoroutine(string) do.</summary>
        internal static object Call(MonoBehaviour target, string name, object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null)
            {
                Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>A message: called when the script defines it; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Send(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour mb) || Find(b.GetType(), message, 0) == null) return;
            if (Call(mb, message, new object[0]) is IEnumerator routine) mb.StartCoroutine(routine);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Send(b, "OnDisable");
        }

        /// <summary>The subtree has just become active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (Component c in go.components.ToList())
            {
                if (!c.destroyed && go.activeInHierarchy) Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        /// <summary>The subtree has just become inactive: OnDisable, and its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToList()) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else rootTransforms.Remove(go.transform);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b) Disable(b);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == mb)) c.stopped = true;
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0) i.due += i.repeat;
                else invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method, new object[0]);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.stopped || co.done || co.owner.destroyed)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if ((co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready;
                if (co.wait is WaitForSeconds) ready = Time.time >= co.waitUntil;
                else if (co.wait is Coroutine child) ready = child.done || child.stopped;
                else ready = Time.frameCount > co.waitFrame || endOfFrame;
                if (ready) Resume(co);
            }
        }

        /// <summary>Runs the coroutine up to its next yield; nested IEnumerators run in place.</summary>
        static void Resume(Coroutine co)
        {
            while (!co.stopped && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = current;
                co.waitFrame = Time.frameCount;
                if (current is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        /// <summary>
        /// Null public and [SerializeField] fields of an Object type get what the prefab would have
        /// held: a component of the game's own type already in the hierarchy, the nearest outward
        /// from the field's object (a prefab points at its own parts), else a blank child named
        /// after the field (arrays: three), or a blank asset.
        /// </summary>
        internal static void FillSerializedFields(Component c)
        {
            // Unity never invents objects here: a reference the prefab left unassigned stays null
            // there, while this stub gives it a found component, a new child or a placeholder.
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var array = Array.CreateInstance(ft.GetElementType(), 3);
                        for (int i = 0; i < 3; i++) array.SetValue(Blank(c, ft.GetElementType(), f.Name + i), i);
                        f.SetValue(c, array);
                    }
                    else if (typeof(Object).IsAssignableFrom(ft))
                    {
                        f.SetValue(c, Blank(c, ft, f.Name));
                    }
                }
            }
        }

        static Object Blank(Component owner, Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component)) return null;
                for (Transform t = owner.transform; type.Assembly != typeof(Object).Assembly && t != null; t = t.parent)
                {
                    var near = t.gameObject.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c != owner && type.IsInstanceOfType(c));
                    if (near != null) return near;
                }
                bool asset = creatingAsset;
                creatingAsset = owner.gameObject.isAsset;
                var child = new GameObject(name);
                creatingAsset = asset;
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject)) return child;
                if (type == typeof(Transform) || type == typeof(Component)) return child.transform;
                return child.GetComponent(type);
            }
            return Resources.Placeholder(type, name);
        }

        /// <summary>Instantiate: a deep copy of the object's hierarchy, components copied member-wise.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().ToList()) Repoint(c, map);
            root.transform.SetParent(parent, worldPositionStays);
            root.activeSelfValue = source.activeSelf;
            if (root.activeInHierarchy) Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool asset = creatingAsset;
            creatingAsset = false;
            var go = new GameObject(source.name);
            creatingAsset = asset;
            go.activeSelfValue = false;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            var st = (RectTransform)source.transform;
            var rt = (RectTransform)go.transform;
            rt.localPosition = st.localPosition;
            rt.localRotation = st.localRotation;
            rt.localScale = st.localScale;
            rt.sizeDelta = st.sizeDelta;
            rt.pivot = st.pivot;
            rt.anchorMin = st.anchorMin;
            rt.anchorMax = st.anchorMax;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.gameObjectRef = go;
                if (copy is Behaviour b)
                {
                    b.awoken = b.started = b.enableCalled = false;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.activeSelfValue = child.gameObject.activeSelf;
            }
            return go;
        }

        /// <summary>Points a copied component's references into the copied hierarchy.</summary>
        static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "gameObjectRef") continue;
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                    else if (value is Events.UnityEventBase unityEvent)
                    {
                        // Runtime listeners stay behind; persistent calls come along, re-pointed.
                        var copy = (Events.UnityEventBase)Activator.CreateInstance(value.GetType());
                        foreach (var call in unityEvent.persistent) copy.persistent.Add(new KeyValuePair<Object, string>(map.TryGetValue(call.Key, out Object m) ? m : call.Key, call.Value));
                        f.SetValue(c, copy);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        }
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// The header text is dropped, while Unity's HeaderAttribute keeps it in a public header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
