// Stand-in for the Unity engine (UnityEngine.dll): asset bundles, their manifest, Hash128, WWW and
// the Android Java bridge. A stand-in bundle is a zip file: each entry is a TextAsset named after
// it, and an entry "AssetBundleManifest" (lines "bundle hash") is the bundle manifest.
// WWW and UnityWebRequest do real file and HTTP reads. The Java bridge is a plain stand-in: there
// is no Java VM, calls return defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Hash128
    {
        readonly string hex;
        /// <summary>
        /// The hash is kept as the text it was parsed from and compared as text, unlike Unity,
        /// which parses it into 128 bits; so the same hash written in another letter case is
        /// unequal here.
        /// </summary>
        Hash128(string hex) { this.hex = hex ?? ""; }
        public static Hash128 Parse(string hashString) { return new Hash128(hashString); }
        public override string ToString() { return hex ?? ""; }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.ToString() == b.ToString(); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Hash128 h && h == this; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string> bundles = new Dictionary<string, string>();
        public string[] GetAllAssetBundles() { return new List<string>(bundles.Keys).ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string hash;
            return Hash128.Parse(bundles.TryGetValue(assetBundleName, out hash) ? hash : "");
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Also reads a bundle inside the Android package, by its streamingAssetsPath URL or as "&lt;apk&gt;!assets/…", as the engine does.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            int bang = path.IndexOf("!assets/");
            if (bang > 0 && !path.StartsWith("jar:")) path = "jar:file://" + path.Substring(0, bang) + "!/" + path.Substring(bang + 1);
            if (!path.StartsWith("jar:")) return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
            try { return LoadFromMemory(Net.Fetch(path)); }
            catch (IOException) { return null; }
        }
        /// <summary>
        /// The bundle loads at once, so the request is already done when returned, unlike Unity,
        /// where it finishes in a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) }; }
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var bundle = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        var ms = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(ms);
                        bundle.assets[e.FullName] = e.FullName == "AssetBundleManifest" ? ParseManifest(ms.ToArray()) : new TextAsset(ms.ToArray()) { name = Path.GetFileNameWithoutExtension(e.FullName) };
                    }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        static AssetBundleManifest ParseManifest(byte[] data)
        {
            var m = new AssetBundleManifest { name = "AssetBundleManifest" };
            foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
            {
                string[] parts = line.Trim().Split(' ');
                if (parts.Length < 2) continue;
                m.bundles[parts[0]] = parts[1];
            }
            return m;
        }

        public bool Contains(string name) { return Find(name) != null; }

        Object Find(string name)
        {
            Object o;
            if (assets.TryGetValue(name, out o)) return o;
            foreach (KeyValuePair<string, Object> p in assets)
                if (string.Equals(Path.GetFileNameWithoutExtension(p.Key), name, StringComparison.OrdinalIgnoreCase)) return p.Value;
            return null;
        }

        public Object LoadAsset(string name) { return Find(name); }
        public Object LoadAsset(string name, Type type) { Object o = Find(name); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public Object[] LoadAllAssets() { return new List<Object>(assets.Values).ToArray(); }
        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            foreach (Object o in assets.Values) if (type.IsInstanceOfType(o)) list.Add(o);
            return list.ToArray();
        }
        /// <summary>
        /// unloadAllLoadedObjects is ignored: objects loaded earlier stay usable, whereas Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { assets.Clear(); }
    }

    /// <summary>Reads a file:// URL, a jar:file://…!/entry URL into a zip, or an http(s) URL, in the background.</summary>
    public class WWW : IDisposable
    {
        readonly Task<byte[]> task;
        string failure;
        AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Net.Fetch(url));
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Progress is only 0 or 1 here, where Unity reports fractions while the download runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (task.IsFaulted) failure = failure ?? (task.Exception.InnerException ?? task.Exception).Message;
                return failure;
            }
        }
        public byte[] bytes { get { return isDone && !task.IsFaulted ? task.Result : null; } }
        public string text { get { byte[] b = bytes; return b == null ? "" : Encoding.UTF8.GetString(b); } }
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && bytes != null) bundle = AssetBundle.LoadFromMemory(bytes);
                return bundle;
            }
        }
        /// <summary>
        /// Gives a new blank 2×2 texture instead of decoding the downloaded image as Unity does.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(2, 2); } }
        public void Dispose() { }
    }

    internal static class Net
    {
        static readonly HttpClient http = new HttpClient();

        internal static byte[] Fetch(string url, int timeoutSeconds = 0)
        {
            if (url.StartsWith("jar:file://"))
            {
                string rest = url.Substring("jar:file://".Length);
                int bang = rest.IndexOf("!/");
                using (var zip = ZipFile.OpenRead(rest.Substring(0, bang)))
                {
                    ZipArchiveEntry e = zip.GetEntry(rest.Substring(bang + 2));
                    if (e == null) throw new FileNotFoundException("not found: " + url);
                    var ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            if (url.StartsWith("file://")) return File.ReadAllBytes(url.Substring("file://".Length));
            if (!url.Contains("://")) return File.ReadAllBytes(url);
            using (var cts = new System.Threading.CancellationTokenSource(timeoutSeconds > 0 ? timeoutSeconds * 1000 : System.Threading.Timeout.Infinite))
            {
                HttpResponseMessage resp = http.GetAsync(url, cts.Token).Result;
                if (!resp.IsSuccessStatusCode) throw new HttpRequestException("HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase, null, resp.StatusCode);
                return resp.Content.ReadAsByteArrayAsync().Result;
            }
        }
    }

    /// <summary>The Java bridge of an Android build. There is no Java VM here: calls record nothing and return defaults; a call typed to give a Java object gives a blank one.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName); }
        public T Get<T>(string fieldName) { return Result<T>(fieldName); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName); }
        static T Result<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
