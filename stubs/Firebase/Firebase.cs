// Stand-in for the Firebase Unity SDK (namespaces Firebase and Firebase.Auth). The app check passes:
// the stand-in lacks nothing, and whether the game goes online is left to its own network probe
// (reachability is false here). Nobody is ever signed in.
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
