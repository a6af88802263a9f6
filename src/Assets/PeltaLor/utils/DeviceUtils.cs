/*
 * Returns the device identifier that Unity's SystemInfo reports, unchanged.
 */
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    public class DeviceUtils
    {
        public static string GetUuid()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
