// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners, and
// the persistent calls that a scene or prefab wires in the editor (copied with the object).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        internal readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();

        /// <summary>A call that the scene or prefab holds: the target's method, by name, with no argument.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistent.Add(new KeyValuePair<Object, string>(target, methodName));
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>The persistent calls first, then the runtime listeners, as Unity runs them.</summary>
        public void Invoke()
        {
            foreach (var call in persistent.ToArray()) ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), call.Key, call.Value))();
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
        }
    }
}
