/*
 * Stores a show flag for video ads in PlayerPrefs under "video_ad_show" as 1 or 0, and reads it
 * back as a bool.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Script.utils
{
    class AdsUtils
    {
        public static void setInterStutas(bool isShow)
        {
            if (isShow)
            {
                PlayerPrefs.SetInt("video_ad_show", 1);
            }
            else {

                PlayerPrefs.SetInt("video_ad_show", 0);
            }
        }
        public static bool getIntersStutas()
        {
            // The default of 1 makes the flag read true until it is set; only a stored 0 gives
            // false.
            int isShow = PlayerPrefs.GetInt("video_ad_show",1);
            if (isShow == 0)
            {
                return false;
            }
            else {

                return true;
            }
        }
    }

}
