using UnityEngine;
using UnityEngine.UI;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// Facebook profile pictures. The picture would be downloaded by Facebook id; without a
    /// network the target keeps its sprite.
    /// </summary>
    public class ImageUtil
    {
        private static ImageUtil instance;

        public static ImageUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ImageUtil();
                }
                return instance;
            }
        }

        public void SetHeadImage(string fbId, Image target)
        {
            Debug.Log("SetHeadImage " + fbId + ": no network, picture not loaded");
        }
    }
}
