// Stand-in of UnityEngine.Resources for running the game without the engine: loads files under Assets/Resources (JSON prefabs, text, blank placeholders for art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly string[] extensions = { ".prefab", ".txt", ".json", ".xml", ".bytes", ".csv", ".png", ".jpg", ".mat", ".ttf", ".otf", ".fontsettings", ".wav", ".ogg", ".mp3", ".shader", ".mesh" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(); // "path|kind" -> asset
        static string root;

        // The Resources folder itself. Default: the first Assets/Resources found walking up from the
        // application's folder, then from the current directory.
        public static string rootPath
        {
            get => root ??= FindRoot();
            set { root = value; ClearCache(); }
        }

        static string FindRoot()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "Assets", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return null;
        }

        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            if (rootPath == null) return null;
            foreach (string ext in extensions)
            {
                string file = Path.Combine(rootPath, path + ext);
                if (!File.Exists(file)) continue;
                Object asset = LoadFile(path, file, ext, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        // Every asset of that type in the folder and its subfolders, in path order (or the one file at path).
        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            if (rootPath == null) return new Object[0];
            string dir = Path.Combine(rootPath, path);
            if (!Directory.Exists(dir))
            {
                Object one = Load(path, systemTypeInstance);
                return one == null ? new Object[0] : new[] { one };
            }
            var found = new List<Object>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(file);
                if (!extensions.Contains(ext)) continue;
                string assetPath = Normalize(Path.GetRelativePath(rootPath, file));
                Object asset = LoadFile(assetPath.Substring(0, assetPath.Length - ext.Length), file, ext, systemTypeInstance);
                if (asset != null) found.Add(asset);
            }
            return found.ToArray();
        }

        // Loaded at once; the request is done one frame later.
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { m_Asset = Load(path, type) };

        public static void UnloadAsset(Object assetToUnload)
        {
            // This only removes the cache entries that hold this object, so a later Load builds a
            // new object. In Unity the asset's data is freed and then loaded back into the same
            // object when it is next used.
            foreach (string key in cache.Where(e => ReferenceEquals(e.Value, assetToUnload)).Select(e => e.Key).ToList()) cache.Remove(key);
        }

        // Drops the loaded prefabs and text assets; art keeps its identity.
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity frees only assets that nothing still references. Here these cache entries are
            // dropped whether or not the game still uses them, so a later Load builds new objects.
            foreach (string key in cache.Where(e => e.Value is GameObject || e.Value is TextAsset).Select(e => e.Key).ToList()) cache.Remove(key);
            return new AsyncOperation();
        }

        static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

        static Type Kind(string ext, Type wanted) => ext switch
        {
            ".prefab" => typeof(GameObject),
            ".png" or ".jpg" => wanted == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D),
            ".mat" => typeof(Material),
            ".ttf" or ".otf" or ".fontsettings" => typeof(Font),
            ".wav" or ".ogg" or ".mp3" => typeof(AudioClip),
            ".shader" => typeof(Shader),
            ".mesh" => typeof(Mesh),
            _ => typeof(TextAsset),
        };

        // The asset the file gives for the wanted type (a component type: that component of the prefab's root), or null.
        internal static Object LoadFile(string path, string file, string ext, Type wanted)
        {
            Type kind = Kind(ext, wanted);
            bool component = typeof(Component).IsAssignableFrom(wanted);
            if (!wanted.IsAssignableFrom(kind) && !(component && kind == typeof(GameObject))) return null;
            string key = path + "|" + kind.Name;
            if (!cache.TryGetValue(key, out Object asset))
            {
                if (kind == typeof(GameObject))
                {
                    try { asset = PrefabLoader.Load(path, file, built => cache[key] = built); }
                    catch { cache.Remove(key); throw; }
                }
                else
                {
                    // Materials, fonts, audio clips and shaders come back as blank objects and
                    // their files are never read, whereas Unity loads their imported contents.
                    asset = kind == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file))
                        : kind == typeof(Sprite) ? MakeSprite((Texture2D)LoadFile(path, file, ext, typeof(Texture2D)))
                        : kind == typeof(Texture2D) ? MakeTexture(File.ReadAllBytes(file))
                        : kind == typeof(Mesh) ? MakeMesh(File.ReadAllText(file))
                        : Make(kind);
                    asset.name = Path.GetFileName(path);
                    cache[key] = asset;
                }
            }
            if (!component) return asset;
            Component c = ((GameObject)asset).GetComponent(wanted);
            return c != null ? c : null;
        }

        // A blank asset of that type named after the last path segment, for art that has no file.
        internal static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new InvalidDataException("No " + type.Name + " \"" + path + "\" in Resources");
            path = Normalize(path);
            string key = path + "|" + type.Name;
            if (!cache.TryGetValue(key, out Object asset))
            {
                asset = type == typeof(Sprite) ? MakeSprite(MakeTexture(null))
                    : type == typeof(Texture2D) || type == typeof(Texture) ? MakeTexture(null)
                    : type == typeof(Mesh) && Enum.TryParse(Path.GetFileName(path), out PrimitiveType primitive) ? Mesh.InternalPrimitive(primitive)
                    : Make(type);
                asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset;
        }

        static Object Make(Type type) => (Object)SerializedFields.Create(type);

        // A .mesh file: JSON {"vertices": [[x,y,z]...], "normals": [...], "uv": [[u,v]...], "triangles": [i...]}.
        static Mesh MakeMesh(string json)
        {
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            var root = doc.RootElement;
            float[][] Rows(string name) => root.TryGetProperty(name, out var a) ? a.EnumerateArray().Select(r => r.EnumerateArray().Select(v => v.GetSingle()).ToArray()).ToArray() : new float[0][];
            var mesh = new Mesh();
            mesh.vertices = Rows("vertices").Select(r => new Vector3(r[0], r[1], r[2])).ToArray();
            mesh.normals = Rows("normals").Select(r => new Vector3(r[0], r[1], r[2])).ToArray();
            mesh.uv = Rows("uv").Select(r => new Vector2(r[0], r[1])).ToArray();
            mesh.triangles = root.GetProperty("triangles").EnumerateArray().Select(v => v.GetInt32()).ToArray();
            return mesh;
        }

        // Size from a PNG header, else 1x1.
        static Texture2D MakeTexture(byte[] file)
        {
            bool png = file != null && file.Length >= 24 && file[1] == 'P' && file[2] == 'N' && file[3] == 'G';
            return png ? new Texture2D(BigEndian(file, 16), BigEndian(file, 20)) : new Texture2D(1, 1);
        }

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        static Sprite MakeSprite(Texture2D texture) =>
            Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
