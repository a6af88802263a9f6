using Assets.Scripts.Gamelogic;
using UnityEngine;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// Signs the player in to Firebase, or links a Facebook account, and then loads the cloud
    /// data. Nobody can sign in here, so the game keeps its local data.
    /// </summary>
    public class LoginController
    {
        private static LoginController instance;

        public static LoginController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Called by the loading screen after a passed network probe. Without a signed-in user
        /// there is no cloud data to wait for, so the loading screen is released at once.
        /// </summary>
        public void StartLogin()
        {
            Debug.Log("StartLogin: signed in " + (LoginManager.Instance.CurFirebaseUser != null));
            Init.LoginCompleted = true;
        }

        /// <summary>
        /// The Facebook login cannot succeed here, so no login event follows.
        /// </summary>
        public void BindFacebook()
        {
            Debug.Log("BindFacebook: Facebook login is not available");
        }
    }
}
