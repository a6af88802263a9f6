using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Assets.PeltaLor.support
{
    /// <summary>
    /// Facebook login, sharing and app requests, hosted on the "PeltaLor" object. The login events
    /// fire on a Facebook login or logout; nobody is ever logged in here, so they never fire and
    /// nothing is sent.
    /// </summary>
    public class FacebookSup : MonoBehaviour
    {
        public static FacebookSup Instance;

        public static event Action FbLoginHandler;
        /// <summary>
        /// Access token and Facebook id.
        /// </summary>
        public static event Action<string, string> FbLoginHandler2;
        public static event Action<string> FbUserNameCallback;
        public static event Action FbLogoutHandler;

        void Awake()
        {
            Instance = this;
        }

        public void SendRequest(List<string> fbIds)
        {
            Debug.Log("SendRequest to " + fbIds.Count + " friends: not sent, logged in " + FB.IsLoggedIn);
        }

        public void Share(string title, string description)
        {
            Debug.Log("Share " + title + ": not shared, logged in " + FB.IsLoggedIn);
        }

        public void Logout()
        {
            Debug.Log("Logout: logged in " + FB.IsLoggedIn);
        }
    }
}
