// Stand-in for UnityEngine (Unity engine): Application with the player settings (settable by the host) and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationSandboxType { Unknown, NotSandboxed, Sandboxed, SandboxBroken }

    public partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // The player loop's thread; Unity raises logMessageReceived only there. EngineHost may set it.
        internal static int mainThreadId = Environment.CurrentManagedThreadId;
        internal static bool isMainThread => Environment.CurrentManagedThreadId == mainThreadId;

        public static string version { get; set; } = "0.1";
        public static string identifier { get; set; } = "com.DefaultCompany.UnityProject";
        public static string productName { get; set; } = "UnityProject";
        public static string installerName { get; set; } = "";
        public static bool genuine { get; set; } = true;
        public static ApplicationSandboxType sandboxType { get; set; } = ApplicationSandboxType.NotSandboxed;
        public static bool isEditor { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                // With no path set, the folder is placed under the current working directory and
                // created on each read. Unity uses its own per-user folder for each platform.
                var path = _persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
            set => _persistentDataPath = value == null ? null : Path.GetFullPath(value);
        }

        public static void Quit() => EngineHost.RequestQuit();
        /// <summary>
        /// Writes the address to standard output instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

        // As in Unity, a message logged from inside a handler (e.g. its exception) does not call the handlers again.
        static bool _inLogCallback;
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (_inLogCallback) return;
            _inLogCallback = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            finally { _inLogCallback = false; }
        }
    }
}
