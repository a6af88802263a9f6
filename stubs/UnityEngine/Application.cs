// Stand-ins for UnityEngine.Application, Screen and SystemInfo. persistentDataPath is the folder
// the host or a test sets; dataPath is src/Assets of this checkout; OpenURL writes to the log.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable }
    public enum ScreenOrientation { LandscapeLeft, AutoRotation }

    public static class Application
    {
        static string persistentPath;
        static string assetsPath;

        /// <summary>Set by the host or a test; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, whose folder is chosen per platform, the default here is a save
                // folder under the working directory.
                if (persistentPath == null) persistentPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            // Unity's persistentDataPath is read-only.
            set
            {
                persistentPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static string dataPath
        {
            get
            {
                if (assetsPath != null) return assetsPath;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return assetsPath = Path.Combine(dir.FullName, "src", "Assets");
                    }
                }
                return assetsPath = Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets");
            }
        }

        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.example.cardgame"; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always NotReachable, where Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class WWW
    {
        /// <summary>URL-encodes text as Unity does, a space becoming '+'.</summary>
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable and start from fixed defaults, while Unity's Screen.width and height
        /// are read-only and give the actual screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "host-device"; } }
        public static string deviceModel { get { return "Host"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
