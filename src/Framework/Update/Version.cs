using System;

namespace Framework.Update
{
    /// <summary>
    /// One file entry of a VersionList. Nothing reads its contents in this build.
    /// </summary>
    [Serializable]
    public class Version
    {
    }
}
