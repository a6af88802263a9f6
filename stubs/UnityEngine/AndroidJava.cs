// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass, the bridge to Java on Android.
// This is a desktop player: there is no Java VM, so a field or call answers the type's default
// (null for an object) and Dispose has nothing to release.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
