/*
 * Checks whether an Android package can be launched by asking the current Unity activity's
 * PackageManager for its launch intent; the two constants hold package names to check.
 */
using UnityEngine;


namespace Assets.Script.peltalor.define
{
    class AndroidUtils
    {
        public const string GOOGLE_PACKAGE_NAME = "com.android.vending";
        public const string FACEBOOK_PACKAGE_NAME = "com.facebook.katana";
        public static bool IsAppInstalled(string packageName)
        {
            // True only when the package has a launch intent; a null intent or an exception from
            // the Java call gives false.
            bool ret = false;
            // These three Java lookups sit outside the try, so any exception they throw reaches
            // the caller.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent = null;
            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
                ret = launchIntent != null;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                ret = false;
            }
            // Each Java proxy is disposed once the answer is known; launchIntent stays null when
            // the call threw or found nothing, hence the check.
            up.Dispose();
            currentActivity.Dispose();
            packageManager.Dispose();
            if(launchIntent != null)
            {
                launchIntent.Dispose();
            }
            return ret;
        }
    }
}
