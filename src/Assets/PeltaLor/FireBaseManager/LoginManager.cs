using Firebase.Auth;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// The Firebase account of the player; UserId is null while nobody is signed in.
    /// </summary>
    public class LoginManager
    {
        private static LoginManager instance;

        public static LoginManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginManager();
                }
                return instance;
            }
        }

        public FirebaseUser CurFirebaseUser
        {
            get { return FirebaseAuth.DefaultInstance.CurrentUser; }
        }

        public static string UserId
        {
            get { return Instance.CurFirebaseUser == null ? null : Instance.CurFirebaseUser.UserId; }
        }
    }
}
