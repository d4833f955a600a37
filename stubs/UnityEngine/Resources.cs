// Stand-in for UnityEngine's Resources and TextAsset: assets read from the Resources folder beside the program (engine stand-in, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Load searches Resources under the content root for files of that name with any extension,
    /// builds each by its extension (caching it per file while it is alive), and returns the first
    /// that fits the asked type, taking a prefab's component when a component type is asked.
    /// </summary>
    public class TextAsset : Object
    {
        byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static readonly Dictionary<string, string> kinds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".prefab", "GameObject" },
            { ".xml", "TextAsset" }, { ".txt", "TextAsset" }, { ".bytes", "TextAsset" }, { ".json", "TextAsset" },
            { ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".tga", "Texture2D" },
            { ".wav", "AudioClip" }, { ".mp3", "AudioClip" }, { ".ogg", "AudioClip" },
            { ".mat", "Material" }, { ".anim", "AnimationClip" }
        };

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in Files(path))
            {
                Object o = LoadFile(file);
                GameObject go = o as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) o = go.GetComponent(systemTypeInstance);
                if (systemTypeInstance.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        // The files Resources/<path>.<ext>, matched without regard to case as Unity does.
        static IEnumerable<string> Files(string path)
        {
            string dir = Path.Combine(Engine.ContentRoot, "Resources");
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = SubDirectory(dir, parts[i]);
            if (dir == null || !Directory.Exists(dir)) yield break;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)) yield return f;
            }
        }

        static string SubDirectory(string dir, string name)
        {
            if (!Directory.Exists(dir)) return null;
            string[] entries = Directory.GetDirectories(dir);
            foreach (string e in entries) if (Path.GetFileName(e) == name) return e;
            foreach (string e in entries) if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        static Object LoadFile(string file)
        {
            Object o;
            if (cache.TryGetValue(file, out o) && Object.Alive(o)) return o;
            string kind;
            if (!kinds.TryGetValue(Path.GetExtension(file), out kind)) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            if (kind == "GameObject") o = Layout.LoadPrefab(file);
            else if (kind == "TextAsset") o = new TextAsset(name, File.ReadAllBytes(file));
            else
            {
                // Textures, sounds, materials and animation clips come back as empty objects
                // carrying only the file name, while Unity loads their content.
                Type t = typeof(Object).Assembly.GetType("UnityEngine." + kind);
                if (t == null) return null;
                o = (Object)Activator.CreateInstance(t);
                o.name = name;
            }
            cache[file] = o;
            return o;
        }
    }
}
