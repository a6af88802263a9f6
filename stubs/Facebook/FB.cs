// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): there is no login here, so
// nobody is ever logged in and nothing is sent.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn { get { return false; } }
    }
}
