/*
 * Asset holding a current version string plus full and to-check Version arrays.
 */
using UnityEngine;

namespace Framework.Update
{
    public class VersionList : ScriptableObject
    {
        public string CurrentVersion;
        public Version[] Files;

        public Version[] FilesNeedCheck;
    }
}
