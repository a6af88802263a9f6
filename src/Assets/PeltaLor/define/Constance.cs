namespace Assets.PeltaLor.define
{
    public class Constance
    {
        /// <summary>
        /// PlayerPrefs key of the version code the game was first started with.
        /// </summary>
        public const string VersionCodeStr = "VERSION_CODE";
    }
}
