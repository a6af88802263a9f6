// Stand-in for the Firebase Unity SDK (namespaces Firebase, Firebase.Auth, Firebase.Analytics).
// The app check passes: the stand-in lacks nothing, and whether the game goes online is left to
// its own network probe (reachability is false here). Nobody is ever signed in. Analytics events
// are written to the log.
namespace Firebase
{
    public enum DependencyStatus { Available }

    public sealed class FirebaseApp
    {
        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
    }
}

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        public string UserId { get; private set; }
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public FirebaseUser CurrentUser { get { return null; } }
    }
}

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        internal readonly string name, value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    /// <summary>Events are written to the log; nothing is sent.</summary>
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            UnityEngine.Debug.Log("Analytics " + name + " {" + string.Join(", ", System.Array.ConvertAll(parameters, p => p.name + "=" + p.value)) + "}");
        }
    }
}
