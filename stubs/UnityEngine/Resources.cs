// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets the start registers by path (StandIn.Prefab:
// prefabs built once as inactive templates) and text files in the "Resources" folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }
        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> s_builders = new Dictionary<string, Func<Object>>();
        internal static readonly Dictionary<string, Object> s_built = new Dictionary<string, Object>();
        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Object Registered(string path)
        {
            if (s_built.TryGetValue(path, out var o) && o) return o;
            if (!s_builders.TryGetValue(path, out var build)) return null;
            Engine.s_prefabBuild++;
            try { o = build(); }
            finally { Engine.s_prefabBuild--; }
            if (string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
            return s_built[path] = o;
        }

        static TextAsset Text(string file) => new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        static string FileFor(string path)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
        }

        static Object Load(string path, Type type)
        {
            var o = Registered(path);
            if (o != null) return type.IsInstanceOfType(o) ? o : null;
            // Only text files are read from disk here, so any type that a TextAsset can't fill
            // gives null; Unity also loads textures, audio and other assets from Resources
            // folders.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var file = FileFor(path);
            return file == null ? null : Text(file);
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>Registered assets under the folder, then its text files (subfolders included);
        /// a plain serialisable class is read from each text file with JsonUtility.</summary>
        public static T[] LoadAll<T>(string path)
        {
            var type = typeof(T);
            if (!typeof(Object).IsAssignableFrom(type))
                return LoadAll<TextAsset>(path).Select(t => JsonUtility.FromJson<T>(t.text)).ToArray();
            var prefix = path.TrimEnd('/') + "/";
            var list = s_builders.Keys.Where(k => k.StartsWith(prefix) || path == "").OrderBy(k => k).Select(Registered).Where(type.IsInstanceOfType).ToList();
            var dir = Path.Combine(Folder, path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                list.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f).Select(Text));
            return list.Cast<T>().ToArray();
        }
    }
}
