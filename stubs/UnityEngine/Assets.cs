// Stand-in for the Unity engine: asset bundles (zip archives behind a byte offset), assets, placeholder prefabs and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static AssetBundle Read(byte[] data, ulong offset)
        {
            var bundle = new AssetBundle();
            // Bundles are read as zip archives here, not in Unity's bundle format; every
            // non-folder entry is kept as bytes under its full path.
            using (var zip = new ZipArchive(new MemoryStream(data, (int)offset, data.Length - (int)offset), ZipArchiveMode.Read))
                foreach (var e in zip.Entries.Where(e => e.Name != ""))
                    using (var s = e.Open())
                    {
                        var ms = new MemoryStream();
                        s.CopyTo(ms);
                        bundle.entries[e.FullName] = ms.ToArray();
                    }
            loaded.Add(bundle);
            return bundle;
        }
        static AssetBundleCreateRequest Request(Func<byte[]> read, ulong offset, string name)
        {
            var r = new AssetBundleCreateRequest();
            r.SetWork(() =>
            {
                try { r.bundle = Read(read(), offset); r.bundle.name = name; }
                catch (Exception e) when (e is IOException || e is InvalidDataException || e is ArgumentException)
                {
                    Debug.LogError("Unable to open archive file: " + name);
                }
            });
            return r;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            return Request(() => File.ReadAllBytes(path), offset, Path.GetFileNameWithoutExtension(path));
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0, 0); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return Request(() => binary, 0, "memory"); }

        internal string FindEntry(string assetName)
        {
            return entries.Keys.FirstOrDefault(k => k == assetName)
                ?? entries.Keys.FirstOrDefault(k => Path.ChangeExtension(k, null) == assetName);
        }

        public Object LoadAsset(string name) { return LoadAsset(name, null); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            var key = FindEntry(name);
            if (key == null) return null;
            if (assets.TryGetValue(key + "|" + type, out var cached) && cached) return cached;
            var asset = MakeAsset(name, key, type ?? TypeOf(key));
            return assets[key + "|" + type] = asset;
        }
        /// <summary>
        /// The asset type comes from the entry's file extension here, whereas a Unity bundle stores
        /// each asset's type.
        /// </summary>
        static Type TypeOf(string entry)
        {
            switch (Path.GetExtension(entry).ToLowerInvariant())
            {
                case ".txt": case ".bytes": case ".json": return typeof(TextAsset);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".mp4": return typeof(Video.VideoClip);
                case ".png": case ".jpg": return typeof(Sprite);
                case ".spriteatlas": return typeof(U2D.SpriteAtlas);
                default: return typeof(GameObject);
            }
        }
        Object MakeAsset(string name, string key, Type type)
        {
            var data = entries[key];
            Object asset;
            if (type == typeof(TextAsset)) asset = new TextAsset(data);
            else if (type == typeof(GameObject)) asset = Prefab.Build(name, Encoding.UTF8.GetString(data), true);
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)) asset = (Object)Activator.CreateInstance(type, true);
            else return null;
            asset.name = name;
            if (asset is U2D.SpriteAtlas atlas) U2D.SpriteAtlasManager.Register(atlas);
            return asset;
        }

        /// <summary>The scene entry name.unity, or null where the bundle has none.</summary>
        internal string SceneText(string sceneName)
        {
            var key = FindEntry(sceneName + ".unity");
            return key == null ? null : Encoding.UTF8.GetString(entries[key]);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var a in assets.Values) if (a) DestroyNow(a);
            assets.Clear();
            destroyed = true;
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(byte[] data) { this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public enum TextureFormat { RGBA32 = 4 }
    // Nothing is rendered: textures keep their size, and their pixels are blank.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        /// <summary>
        /// Gives an empty array, not the JPG bytes that Unity encodes.
        /// </summary>
        public byte[] EncodeToJPG(int quality) { return new byte[0]; }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Always a new texture, and ReleaseTemporary does nothing; Unity pools temporary render
        /// textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture { width = width, height = height }; }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D(1, 1);
        public Rect textureRect { get { return new Rect(0, 0, texture.width, texture.height); } }
    }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 and Loaded here, whereas Unity gives the clip's length in seconds and its real
        /// load state.
        /// </summary>
        public float length { get { return 0; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    /// <summary>As Unity's serializer: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };
        static void FieldsOnly(System.Text.Json.Serialization.Metadata.JsonTypeInfo info)
        {
            if (info.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
            // Public fields marked [NonSerialized] are still written here, unlike Unity, which
            // skips them.
            foreach (var p in info.Properties.Where(p => !(p.AttributeProvider is System.Reflection.FieldInfo)).ToList()) info.Properties.Remove(p);
            // Only the type's own private fields are found, since GetFields does not return a base
            // class's private fields, while Unity also serializes those.
            foreach (var f in info.Type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField), true)))
            {
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }
        public static string ToJson(object obj) { return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return System.Text.Json.JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>
    /// A placeholder prefab or scene: one object a line, its path from the root ("." for the root
    /// itself), then optionally its local position x y z, then component type names (a
    /// stand-in's, or the game's own that the prefab carries), layer=NAME and scale=X,Y,Z. A line
    /// "-NAME" says that no object of the prefab has a child NAME but those the other lines make.
    /// </summary>
    internal static class Prefab
    {
        internal static GameObject Build(string rootName, string text, bool asset)
        {
            var root = new GameObject(rootName, false) { placeholder = true, isAsset = asset, absent = new HashSet<string>() };
            root.transform.BecomeRect();
            var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
            foreach (var line in lines.Where(l => !l.StartsWith("-")))
            {
                // Fields are split by tabs where the line has one (paths may hold spaces), else by spaces.
                var parts = line.Split(line.Contains('\t') ? '\t' : ' ', StringSplitOptions.RemoveEmptyEntries);
                var t = parts[0] == "." ? root.transform : root.transform.Find(parts[0]);
                int next = 1;
                if (parts.Length >= 4 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x))
                {
                    t.localPosition = new Vector3(x, Parse(parts[2]), Parse(parts[3]));
                    next = 4;
                }
                foreach (var typeName in parts.Skip(next))
                {
                    if (typeName.StartsWith("layer=")) { t.gameObject.layer = LayerMask.NameToLayer(typeName.Substring(6)); continue; }
                    if (typeName.StartsWith("scale="))
                    {
                        var v = typeName.Substring(6).Split(',').Select(Parse).ToArray();
                        t.localScale = new Vector3(v[0], v[1], v[2]);
                        continue;
                    }
                    var type = ComponentType(typeName);
                    if (type == null) throw new InvalidDataException("no component " + typeName);
                    t.gameObject.AddComponent(type);
                }
            }
            root.absent.UnionWith(lines.Where(l => l.StartsWith("-")).Select(l => l.Substring(1)));
            return root;
        }
        static float Parse(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
        static Type ComponentType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .LastOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        // Blank art: every sprite name the game asks for is there, as a blank sprite of that name.
        public Sprite GetSprite(string name)
        {
            // The same Sprite comes back on each call, whereas Unity's GetSprite returns a new
            // clone each time.
            if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = new Sprite { name = name };
            return s;
        }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
        public static event Action<SpriteAtlas> atlasRegistered;
        internal static void Register(SpriteAtlas atlas) { atlasRegistered?.Invoke(atlas); }
        internal static void Reset() { atlasRequested = null; atlasRegistered = null; }
        internal static bool Request(string tag, Action<SpriteAtlas> callback) { atlasRequested?.Invoke(tag, callback); return atlasRequested != null; }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal static readonly Scene dontDestroy = new Scene { data = new SceneData { name = "DontDestroyOnLoad", isLoaded = true } };
        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return data?.GetHashCode() ?? 0; }
    }
    internal class SceneData { internal string name; internal bool isLoaded; }

    public static class SceneManager
    {
        static readonly Scene boot = new Scene { data = new SceneData { name = "Boot", isLoaded = true } };
        static Scene active = boot;
        internal static Scene? loadingScene;
        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads the scene entry of that name from a loaded bundle, or a blank scene where there is none.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var scene = new Scene { data = new SceneData { name = sceneName } };
            // A scene found in no bundle loads empty here; Unity logs an error and returns null
            // instead.
            string text = "";
            var op = new AsyncOperation();
            // The scene's data is read while loading; its objects appear on activation.
            op.SetWork(() => text = AssetBundle.loaded.Select(b => b.SceneText(sceneName)).FirstOrDefault(t => t != null) ?? "", () =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (var r in GameObject.AllRoots().Where(r => r.scene != Scene.dontDestroy)) r.DestroyTree();
                loadingScene = scene;
                try
                {
                    var root = Prefab.Build(sceneName, text, false);
                    foreach (var t in root.transform.children.ToList()) t.SetParent(null, false);
                    root.DestroyTree();
                }
                finally { loadingScene = null; }
                scene.data.isLoaded = true;
                if (mode == LoadSceneMode.Single) active = scene;
            });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            // Only root objects in a scene of that name are destroyed, and the scene's isLoaded
            // stays true, unlike Unity.
            op.SetWork(() => { foreach (var r in GameObject.AllRoots().Where(r => r.scene.name == sceneName)) r.DestroyTree(); });
            return op;
        }

    }
}
