// Stand-in for UnityEngine.AssetBundle. A bundle file here is a small JSON document listing named
// assets: {"assets":[{"name":"v_x.webm","type":"VideoClip","width":512,"height":512,"frameCount":450,
// "frameRate":30},{"name":"Assets/t/cover.png","type":"Sprite","width":256,"height":256}, ...]}
// (types VideoClip, Sprite, Texture2D). The assets are blank placeholders of the given size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Video;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        static readonly List<AssetBundleCreateRequest> pending = new List<AssetBundleCreateRequest>();

        sealed class Entry
        {
            internal string name, type;
            internal int width, height;
            internal ulong frameCount;
            internal double frameRate;
            internal Object[] objects;   // the main asset first (a Sprite's texture, then the Sprite)
        }

        string path;
        List<Entry> entries;

        static AssetBundle() { Host.ResetActions += () => { loaded.Clear(); pending.Clear(); }; }

        public static AssetBundle LoadFromFile(string path)
        {
            string full;
            try { full = Path.GetFullPath(path); }
            catch (Exception) { Debug.LogError("Unable to open archive file: " + path); return null; }
            // Only a second load from the same full path is refused here; Unity refuses any bundle
            // whose contents match one already loaded, even a copy of it at another path.
            if (loaded.Any(b => b.path == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            List<Entry> entries;
            try { entries = Parse(File.ReadAllText(full)); }
            catch (Exception) { Debug.LogError("Failed to read data for the AssetBundle '" + Path.GetFileName(full) + "'."); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(full), path = full, entries = entries };
            loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest(path, Time.frameCount + 1);
            pending.Add(request);
            Engine.OnFrame(LoadPending);
            return request;
        }

        /// <summary>Asynchronous loads finish on the frame after they were asked for.</summary>
        static void LoadPending()
        {
            foreach (var r in pending.ToList())
                if (r.isDone || Time.frameCount >= r.due) { pending.Remove(r); r.Finish(); }
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToList();

        static List<Entry> Parse(string json)
        {
            var list = new List<Entry>();
            using (var doc = JsonDocument.Parse(json))
                foreach (var a in doc.RootElement.GetProperty("assets").EnumerateArray())
                {
                    int Int(string key) => a.TryGetProperty(key, out var v) ? v.GetInt32() : 0;
                    list.Add(new Entry
                    {
                        name = a.GetProperty("name").GetString(),
                        type = a.GetProperty("type").GetString(),
                        width = Int("width"),
                        height = Int("height"),
                        frameCount = a.TryGetProperty("frameCount", out var fc) ? fc.GetUInt64() : 0,
                        frameRate = a.TryGetProperty("frameRate", out var fr) ? fr.GetDouble() : 0,
                    });
                }
            return list;
        }

        /// <summary>Names match case-insensitively, with or without the extension, by the whole
        /// path-like name or its file-name part.</summary>
        static bool Matches(string assetName, string requested)
        {
            var keys = new[] { assetName, Path.GetFileName(assetName), StripExtension(assetName), Path.GetFileNameWithoutExtension(assetName) };
            return keys.Any(k => string.Equals(k, requested, StringComparison.OrdinalIgnoreCase));
        }

        static string StripExtension(string n)
        {
            string ext = Path.GetExtension(n);
            return ext.Length > 0 ? n.Substring(0, n.Length - ext.Length) : n;
        }

        static Object[] Create(Entry e)
        {
            string shortName = Path.GetFileNameWithoutExtension(e.name);
            switch (e.type)
            {
                case "VideoClip":
                    return new Object[] { new VideoClip(shortName, (uint)e.width, (uint)e.height, e.frameCount, e.frameRate) };
                case "Sprite":
                    var tex = new Texture2D(e.width, e.height) { name = shortName };
                    var sprite = Sprite.Create(tex, new Rect(0, 0, e.width, e.height), new Vector2(0.5f, 0.5f));
                    sprite.name = shortName;
                    return new Object[] { tex, sprite };
                case "Texture2D":
                    return new Object[] { new Texture2D(e.width, e.height) { name = shortName } };
                // An asset of any other type yields nothing in this stub, so LoadAsset returns
                // null for it; Unity loads every asset a bundle holds.
                default:
                    return new Object[0];
            }
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) throw new NullReferenceException("The AssetBundle has been unloaded.");
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var e in entries.Where(x => Matches(x.name, name)))
            {
                if (e.objects == null || e.objects.Any(o => !o)) e.objects = Create(e);
                Object found = e.objects.FirstOrDefault(type.IsInstanceOfType);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>With true, the assets already loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (destroyed) return;
            if (unloadAllLoadedObjects)
                foreach (var e in entries.Where(x => x.objects != null))
                    foreach (var o in e.objects) DestroyImmediate(o);
            loaded.Remove(this);
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string path;
        internal readonly int due;
        AssetBundle bundle;
        internal AssetBundleCreateRequest(string path, int due) { this.path = path; this.due = due; }

        internal void Finish()
        {
            if (isDone) return;
            bundle = AssetBundle.LoadFromFile(path);
            Complete();
        }

        /// <summary>Read before the request is done, the bundle is loaded at once (as Unity does).</summary>
        public AssetBundle assetBundle { get { Finish(); return bundle; } }
    }
}
