// Stand-in for the Unity engine's assets and their loading (Resources, AssetBundle, TextAsset, Sprite,
// Texture, Texture2D, RenderTexture, Material, AnimationClip, AudioClip, ScriptableObject). Text assets
// are read from the host's Resources folder; other art is a blank placeholder named after its path, and
// the host can hand in real objects through the EngineHost hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        private static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".csv", ".bytes", "" };
        // For an untyped Load, the extension of an asset file tells its kind, as in a Unity project.
        private static readonly (string, Type)[] assetExtensions = { (".prefab", typeof(GameObject)), (".png", typeof(Texture2D)), (".jpg", typeof(Texture2D)), (".mat", typeof(Material)), (".wav", typeof(AudioClip)), (".ogg", typeof(AudioClip)) };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out Object cached) && cached != null)
                return cached;
            Object asset = EngineHost.ResourceProvider?.Invoke(path, systemTypeInstance) ?? FromFile(path, systemTypeInstance);
            if (asset != null)
                cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        private static Object FromFile(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in textExtensions)
                {
                    string file = FindFile(EngineHost.ResourcesPath, path + ext);
                    if (file != null)
                        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            if (type == typeof(Object))
                foreach ((string ext, Type kind) in assetExtensions)
                    if (FindFile(EngineHost.ResourcesPath, path + ext) != null)
                        return Placeholder(path, kind);
            // A path with no file still gives a placeholder of the asked type, where Unity's
            // Resources.Load returns null for a missing asset.
            return Placeholder(path, type);
        }

        // A blank object of the asked type named after the path; null for text, components and untyped paths.
        internal static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
                return EngineHost.CreatePrefab(name);
            if (type == typeof(Sprite))
                return new Sprite { name = name, texture = new Texture2D(1, 1) { name = name } };
            if (type == typeof(Texture) || type == typeof(Texture2D))
                return new Texture2D(1, 1) { name = name };
            if (type == typeof(Object) || type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }

        // The file at root/relative, matching each part's case loosely (Unity's paths ignore case).
        private static string FindFile(string root, string relative)
        {
            string current = root;
            string[] parts = relative.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current))
                    return null;
                string next = Path.Combine(current, parts[i]);
                if (i < parts.Length - 1 ? !Directory.Exists(next) : !File.Exists(next))
                    next = Directory.GetFileSystemEntries(current).FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (next == null)
                    return null;
                current = next;
            }
            return File.Exists(current) ? current : null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
    }

    // A bundle file's assets come from EngineHost.BundleAsset / BundleAssetNames, or are blank placeholders.
    public class AssetBundle : Object
    {
        private string path;
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // A bundle is made whatever the path, where Unity's request gives a null assetBundle
            // when the file cannot be loaded.
            AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = new AssetBundle { path = path, name = Path.GetFileName(path) } };
            request.Finish();
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest { asset = LoadAsset(name, typeof(T)) };
            request.allAssets = request.asset == null ? new Object[0] : new[] { request.asset };
            request.Finish();
            return request;
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            string[] names = EngineHost.BundleAssetNames?.Invoke(path) ?? new string[0];
            AssetBundleRequest request = new AssetBundleRequest { allAssets = names.Select(n => LoadAsset(n, typeof(Object))).Where(a => a != null).ToArray() };
            request.asset = request.allAssets.FirstOrDefault();
            request.Finish();
            return request;
        }

        // Stand-in: the assets stay usable (the host may hand the same objects out again).
        public void Unload(bool unloadAllLoadedObjects) => assets.Clear();

        /// <summary>
        /// Does nothing, where Unity unloads every loaded bundle, and its objects too when
        /// unloadAllObjects is true.
        /// </summary>
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
        }

        private Object LoadAsset(string name, Type type)
        {
            if (!assets.TryGetValue(name, out Object asset) || asset == null)
                assets[name] = asset = EngineHost.BundleAsset?.Invoke(path, name, type) ?? Resources.Placeholder(name, type);
            return asset;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    // Keeps its pixels; nothing is drawn.
    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i >= 0 && x + i < width && y + j >= 0 && y + j < height)
                        pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        // Reads from RenderTexture.active, which holds no image: the pixels become clear.
        public void ReadPixels(Rect source, int destX, int destY) => SetPixels(destX, destY, (int)source.width, (int)source.height, new Color[Math.Max(0, (int)source.width * (int)source.height)]);

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public void Release()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Color color { get; set; } = Color.white;

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class AnimationClip : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs, where Unity's CreateInstance also calls the object's Awake
        /// and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
