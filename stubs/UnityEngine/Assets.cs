// Stand-in for the Unity engine (UnityEngine.dll): assets and Resources. The project holds no
// prefabs or art (engine assets): Resources.Load gives what a test or host placed at a path with
// Resources.Put, a TextAsset from a file under Resources.root, a blank placeholder GameObject for
// a prefab path nobody placed, and null otherwise. Textures and sprites are plain state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A texture held as an array of pixels, bottom row first.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public Color[] GetPixels() { return Array.ConvertAll(pixels, c => (Color)c); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
        /// <summary>The pixels as RGBA bytes behind the size (not a real PNG: nothing here decodes one).</summary>
        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(width);
            w.Write(height);
            foreach (Color32 c in pixels) { w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
            return ms.ToArray();
        }
    }

    public class Sprite : Object { }


    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Legacy animation component: nothing plays here.</summary>
    public class Animation : Behaviour
    {
        public bool Play() { return true; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Camera : Behaviour { }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

        /// <summary>The folder whose files Load gives as TextAssets (path without extension); settable in the stand-in.</summary>
        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Places an asset at a Resources path, as a prefab or asset the project's build would hold.
        /// A GameObject becomes a prefab asset with its children: it leaves the scene, its messages
        /// stop, and its root is stored as <paramref name="active"/>. Build it inactive so that no
        /// message runs on it, as none runs on an asset.
        /// </summary>
        public static void Put(string path, Object asset, bool active = true)
        {
            if (asset is GameObject go) MakeAsset(go, active);
            assets[path] = asset;
        }

        internal static void MakeAsset(GameObject go, bool active)
        {
            go.transform.SetParent(null, false);
            foreach (GameObject g in Engine.Walk(go, true))
            {
                if (g.activeInHierarchy) Engine.ActivationChanged(g, false);
                g.isAsset = true;
                Engine.RemoveRoot(g);
            }
            go.activeSelfFlag = active;
        }

        internal static void Clear() { assets.Clear(); placeholders.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string dir = Path.GetDirectoryName(Path.Combine(root, path));
                if (Directory.Exists(dir))
                    foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            if (systemTypeInstance == typeof(GameObject) || (systemTypeInstance == typeof(Object) && path.StartsWith("Prefabs/")))
            {
                GameObject go;
                if (!placeholders.TryGetValue(path, out go))
                {
                    go = new GameObject(Path.GetFileName(path), true);
                    placeholders[path] = go;
                }
                return go;
            }
            return null;
        }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj); }
        public static string ToJson(object obj, bool prettyPrint) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None); }
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing renders: the capture is a blank texture of the screen's size.</summary>
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false); }
    }
}
