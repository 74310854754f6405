// Driving API of the Unity engine stand-in, for the start (host) and the tests: registers scenes and prefabs, runs
// frames of simulated time, feeds input, holds the settings (data folder, host map, screen, platform) and resets the world.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>Folder for Application.persistentDataPath (PlayerPrefs, saves); null: $UNITY_PERSISTENT_DATA_PATH or beside the program.</summary>
        public static string DataPath { get; set; }
        /// <summary>Host name to base address on this machine, e.g. "events.example" -> "http://localhost:5005"; unmapped hosts are offline.</summary>
        public static Dictionary<string, string> Hosts { get; } = new Dictionary<string, string>();
        /// <summary>Exceptions thrown by game code in messages and coroutines, logged (as Unity does) instead of stopping the loop.</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        public static bool QuitCalled => Engine.s_quit;

        /// <summary>Registers a scene by name: the builder creates its objects; their Awake/OnEnable run after it returns.</summary>
        public static void Scene(string name, Action build) => SceneManager.s_builders[name] = build;
        /// <summary>Registers an asset for Resources.Load by path, built on first load (GameObjects as templates that do not run).</summary>
        public static void Prefab(string path, Func<Object> build) { Resources.s_builders[path] = build; Resources.s_built.Remove(path); }
        /// <summary>Loads a scene at once (Single), as the player does with its first scene.</summary>
        public static void LoadScene(string name) => SceneManager.Load(name, LoadSceneMode.Single);

        /// <summary>Runs one frame of dt seconds (nothing once Application.Quit was called).</summary>
        public static void Frame(float dt = 1f / 60f) => Engine.Frame(dt);
        /// <summary>Runs frames of dt until the given simulated time has passed or the application quit.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f && !Engine.s_quit; t += dt) Engine.Frame(dt);
        }

        /// <summary>Presses or releases a key (KeyCode.Mouse0.. for mouse buttons); seen during the next frame.</summary>
        public static void Key(KeyCode key, bool down) => Input.Feed(key, down);
        /// <summary>Moves the mouse to a screen point (pixels, origin bottom-left), optionally pressing or releasing button 0.</summary>
        public static void Mouse(Vector2 position, bool? down = null)
        {
            Input.mousePosition = position;
            if (down != null) Input.Feed(KeyCode.Mouse0, down.Value);
        }
        public static void Acceleration(Vector3 value) => Input.acceleration = value;
        /// <summary>Sends OnApplicationPause(paused) to every MonoBehaviour, as when the app goes to or comes from the background.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var c in Engine.Components().ToArray()) if (c is MonoBehaviour && !c._destroyed) Engine.Send(c, "OnApplicationPause", paused);
        }

        public static void SetScreen(int width, int height, float dpi) { Screen.dpi = dpi; Screen.SetResolution(width, height, true); }
        public static void SetPlatform(RuntimePlatform platform, bool isEditor = false) { Application.platform = platform; Application.isEditor = isEditor; }
        public static void SetLanguage(SystemLanguage language) => Application.systemLanguage = language;

        /// <summary>Drops every object, scene, asset, input, time and setting, for a fresh test.</summary>
        public static void Reset()
        {
            Engine.Reset(); SceneManager.Reset(); Resources.s_builders.Clear(); Resources.s_built.Clear();
            Time.Reset(); Input.Reset(); Physics.Reset(); PlayerPrefs.Reset(); Analytics.Analytics.Events.Clear();
            DataPath = null; Hosts.Clear(); Exceptions.Clear();
            SetScreen(1024, 768, 160); SetPlatform(RuntimePlatform.LinuxPlayer); SetLanguage(SystemLanguage.English);
        }
    }
}
