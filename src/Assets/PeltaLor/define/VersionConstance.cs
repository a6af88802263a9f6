namespace Assets.PeltaLor.define
{
    public class VersionConstance
    {
        /// <summary>
        /// Version code of this build (version 1.0.0).
        /// </summary>
        public const int VersionCode = 1;
    }
}
