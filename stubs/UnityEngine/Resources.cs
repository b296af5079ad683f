// Stand-in for UnityEngine.Resources and TextAsset (Unity is not on this machine): assets come from the
// Resources folder copied next to the program; text files (.json, .txt...) load as TextAssets, a missing
// asset is null, and assets that cannot live in a file (prefabs, materials) are the ones the host adds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> added = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) throw new ArgumentNullException(nameof(systemTypeInstance));
            path = path.Replace('\\', '/').Trim('/');
            lock (added)
            {
                if (added.TryGetValue(path, out var asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
                if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
                string file = FindTextFile(path);
                if (file == null) return null;
                if (!loaded.TryGetValue(file, out var text) || text == null)
                {
                    text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                    loaded[file] = text;
                }
                return text;
            }
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        /// <summary>Stand-in only: makes an asset that no file can hold (a prefab made with GameObject.AsPrefab,
        /// a material) loadable under a Resources path, as the game's Resources folder would have it.</summary>
        public static void Add(string path, Object asset)
        {
            lock (added) added[path.Replace('\\', '/').Trim('/')] = asset;
        }

        // The text file whose name without extension is the path's last part (Unity paths carry no extension).
        static string FindTextFile(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (name.Length == 0 || !Directory.Exists(dir)) return null;
            return Directory.EnumerateFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }

        public string text
        {
            get
            {
                var preamble = Encoding.UTF8.GetPreamble();
                bool bom = data.Length >= 3 && data.Take(3).SequenceEqual(preamble);
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }

        public override string ToString() { return text; }
    }
}
