// Stand-in for the Unity engine: Application and Screen. The phone's network state is set by the host's part.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Always true here, and platform below always gives Android whatever the host runs on;
        /// Unity reports the real play state and platform.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        /// <summary>Set by the host's part; NotReachable until then.</summary>
        public static NetworkReachability internetReachability { get; set; }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>
        /// Only records and prints the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            StandIn.Engine.OpenedUrls.Add(url);
            Console.WriteLine("[url] " + url);
        }

        /// <summary>
        /// Only sets QuitRequested and prints here; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            StandIn.Engine.QuitRequested = true;
            Console.WriteLine("[app] quit");
        }

        internal static void RaiseLog(string text, string stack, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(text, stack, type);
            }
        }

        internal static void Reset()
        {
            internetReachability = NetworkReachability.NotReachable;
            targetFrameRate = -1;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, with fixed 1024 by 768 defaults; Unity's width and height are read-only
        /// and report the real screen.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }
}
