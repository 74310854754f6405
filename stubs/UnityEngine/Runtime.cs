// Stand-in for UnityEngine.Time, Debug, Application, Screen, Resolution, Handheld, UnityException, Caching and
// StaticBatchingUtility (Unity engine): simulated time, console logging, paths and platform answers (the system
// language is the OS's); Quit ends the frame loop, OpenURL and movies print what they get; the cache is always ready
// and batching does nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_levelLoadTime;
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        internal static int frameCount;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad => time - s_levelLoadTime;
        /// <summary>Real seconds since the engine started, as on the device's clock.</summary>
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt) { frameCount++; deltaTime = dt; time += dt; }
        internal static void Reset() { time = deltaTime = s_levelLoadTime = 0; frameCount = 0; fixedDeltaTime = 0.02f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) { StandIn.Exceptions.Add(exception); Console.WriteLine("Exception: " + exception); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; internal set; } = Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage os) ? os : SystemLanguage.English;
        public static bool isEditor { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => SceneManagement.SceneManager.s_active;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>Folder of saved data: StandIn.DataPath, else $UNITY_PERSISTENT_DATA_PATH, else a folder beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = StandIn.DataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(dataPath, "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() { Console.WriteLine("Application.Quit"); Engine.s_quit = true; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static float dpi { get; internal set; } = 160;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>Changes the screen size; root canvases follow it.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
            foreach (var c in Object.FindObjectsOfType<Canvas>()) c.FitScreen();
        }
    }

    public enum FullScreenMovieControlMode { CancelOnInput = 2 }
    public enum FullScreenMovieScalingMode { AspectFit = 1 }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");
        /// <summary>Prints the movie's path (relative to StreamingAssets) and answers whether the file is there.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            var full = Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path);
            Console.WriteLine("PlayFullScreenMovie: " + full);
            return File.Exists(full);
        }
    }

    public class UnityException : Exception { }

    /// <summary>The asset-bundle cache: always ready.</summary>
    public static class Caching
    {
        public static bool ready => true;
    }

    /// <summary>Static batching only merges meshes for drawing: nothing to do here.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
