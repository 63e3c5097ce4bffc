// Stand-in for Unity's Application: data folders beside the program (or where environment variables point),
// the platform, and the log event.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath { get { return Folder("UNITY_DATA_PATH", ""); } }
        public static string streamingAssetsPath { get { return Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); } }
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); } }
        public static string temporaryCachePath { get { return Folder("UNITY_TEMPORARY_CACHE_PATH", "Cache"); } }

        /// <summary>The player's platform: UNITY_PLATFORM names another (e.g. Android) for code that runs only there.</summary>
        public static RuntimePlatform platform
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer; }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>The frame rate the player aims at (-1: the platform's default), kept as set.</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0"; } }
        public static string productName { get { return "LearningPlatform"; } }
        public static string identifier { get { return "com.DefaultCompany.LearningPlatform"; } }

        /// <summary>What the device says of its network: a local network (whether a server answers is up to that server)
        /// unless a caller says otherwise (SetInternetReachability).</summary>
        public static NetworkReachability internetReachability { get; private set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        static string Folder(string variable, string defaultName)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, defaultName);
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/').TrimEnd('/');
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        // The user's answers: a request is answered on the next frame with the modes that the environment variable
        // UNITY_USER_AUTHORIZATION lists (comma separated, e.g. "WebCam"); unset, the user allows nothing.
        static readonly HashSet<UserAuthorization> authorized = new HashSet<UserAuthorization>();

        /// <summary>Opens nothing (no browser or store here): the URL is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static bool HasUserAuthorization(UserAuthorization mode) { return authorized.Contains(mode); }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation(() =>
            {
                string answer = Environment.GetEnvironmentVariable("UNITY_USER_AUTHORIZATION") ?? "";
                foreach (string allowed in answer.Split(','))
                    if (Enum.TryParse(allowed.Trim(), out UserAuthorization granted) && (mode & granted) != 0) authorized.Add(granted);
            });
        }

        internal static void ClearUserAuthorization() { authorized.Clear(); }

        /// <summary>Stand-in only, no Unity counterpart: the network the device reports from now on (none, mobile data
        /// or a local network).</summary>
        public static void SetInternetReachability(NetworkReachability reachability) { internetReachability = reachability; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        English = 10,
        Korean = 23,
        Unknown = 43,
        Afrikaans,
        Belarusian,
        Bulgarian,
        Catalan,
        Chinese,
        Czech,
        Danish,
        Dutch,
        Estonian,
        Faroese,
        Finnish,
        French,
        German,
        Greek,
        Hebrew,
        Hungarian,
        Icelandic,
        Indonesian,
        Italian,
        Japanese,
        Latvian,
        Lithuanian,
        Norwegian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        Slovak,
        Slovenian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
        Ukrainian,
        Vietnamese
    }
}
