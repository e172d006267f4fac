// Stand-in of Unity's Time, Application, Screen, QualitySettings and Debug for running the game without the engine.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    // A simulated clock advanced by Engine.Step, so runs repeat exactly.
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// realtimeSinceStartup grows only by the simulated step here, unlike Unity, where it reads
        /// the real clock and keeps running while timeScale is zero or the game is paused.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    // The host sets what the device would tell.
    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
        static string s_DataPath;

        public static bool isPlaying { get; set; } = true;
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        // Created when asked for, as the device's folder always exists.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
            set { s_PersistentDataPath = value; }
        }
        // The project's Assets folder: by default the parent of the Resources root.
        public static string dataPath
        {
            get { return s_DataPath ?? Path.GetDirectoryName(Resources.rootPath?.TrimEnd('/', '\\')); }
            set { s_DataPath = value; }
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
        /// <summary>
        /// Only logs the address here; Unity opens it with the device's default handler, such as
        /// the browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    // Writes to standard output (warnings and errors marked) and to Application.logMessageReceived.
    public static class Debug
    {
        /// <summary>
        /// Log, LogWarning and LogError hand logMessageReceived an empty stack trace here, while
        /// Unity, under its default stack-trace settings, passes the calling stack.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.Log(text, stackTrace, type);
        }
    }
}
