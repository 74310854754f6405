// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are builder delegates that the start registers by name
// (StandIn.Scene); a load runs at the start of the next frame, Single destroying every object not kept by
// DontDestroyOnLoad, Additive keeping the others.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static string s_active;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>Carries out the loads asked for (with activation allowed) since the last frame.</summary>
        internal static void RunLoads()
        {
            foreach (var p in s_pending.ToArray())
            {
                if (!p.op.allowSceneActivation) continue;
                s_pending.Remove(p);
                Load(p.name, p.mode);
                p.op._done = true;
            }
        }

        /// <summary>Builds a scene; its objects get Awake/OnEnable once the builder has set them all up.</summary>
        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.Live().Where(g => g.transform.parent == null && !g._keep)) Engine.DestroyNow(g);
                s_active = name;
                Time.s_levelLoadTime = Time.time;
            }
            Engine.s_defer++;
            try { s_builders[name](); }
            finally { Engine.s_defer--; }
            foreach (var g in Engine.Live().Where(g => g.transform.parent == null)) Engine.Refresh(g);
        }

        internal static void Reset() { s_builders.Clear(); s_active = null; s_pending.Clear(); }
    }
}
