// Stand-in for UnityEngine.Object: Unity's null semantics for destroyed objects, Destroy at the
// end of the frame, DestroyImmediate at once, Instantiate as a deep copy, DontDestroyOnLoad, and
// FindObjectOfType(s) over the active scene objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextId;
            return copy;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        static bool Unused(Object o)
        {
            return o is Transform t && t.gameObjectRef.provisional && ReferenceEquals(t, Transform.lastFound) && Time.frameCount == Transform.lastFoundFrame;
        }

        /// <summary>
        /// A blank that the latest Transform.Find made, tested against null by the game's code in
        /// the same frame before any use (an existence test: null == t.Find(name)), was never in
        /// the scene or prefab: it goes, and the test finds nothing. A reference kept and tested
        /// later (a cache check) keeps it.
        /// </summary>
        static bool Absent(Object o, Assembly caller)
        {
            if (caller.GetName().Name != "Game") return false;
            ((Transform)o).gameObjectRef.provisional = false;
            Engine.DestroyNow(((Transform)o).gameObjectRef);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                Object o = ReferenceEquals(a, null) ? b : a;
                // Unlike Unity, where a test against null has no side effect, this test (like !=
                // and the bool conversion) can destroy the object it tests, as Absent describes.
                return IsNull(o) || Unused(o) && Absent(o, Assembly.GetCallingAssembly());
            }
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                Object o = ReferenceEquals(a, null) ? b : a;
                return !(IsNull(o) || Unused(o) && Absent(o, Assembly.GetCallingAssembly()));
            }
            return !(a == b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator bool(Object o)
        {
            return !(IsNull(o) || Unused(o) && Absent(o, Assembly.GetCallingAssembly()));
        }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed as readily as a scene object;
        /// Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child is not refused here: its root is marked and kept across loads, whereas
            // Unity's DontDestroyOnLoad works only on root GameObjects and warns for any other.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }
    }
}
