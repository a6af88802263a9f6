using UnityEngine;

namespace Assets.PeltaLor.utils
{
    public class NativeUtils
    {
        /// <summary>
        /// Puts the text on the system clipboard.
        /// </summary>
        public static void CopyText(string text)
        {
            GUIUtility.systemCopyBuffer = text;
        }
    }
}
