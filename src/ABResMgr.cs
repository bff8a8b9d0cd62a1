/*
 * Static entry point for loading assets from bundles, sharing one ABHandler per bundle key in
 * allHandlers. Create maps an asset path to a key, loads the bundle file on first request and
 * returns a new ABResRef that counts as a user. The plain Load methods release that ref at once,
 * leaving the bundle open but unreferenced. The Permanent variants never release it, so
 * UnloadUnusedAssets skips that bundle from then on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class ABResMgr
{	
	public static Object LoadMainAsset(string assetPath)
	{
		ABResRef resRef = Create(assetPath);
		Object o = resRef.LoadMainAsset();
		resRef.Dispose();
		return o;
	}

    public static T LoadMainAsset<T>(string assetPath) where T : Object
    {
        ABResRef resRef = Create(assetPath);
        T t = resRef.LoadMainAsset<T>();
        resRef.Dispose();
        return t;
    }

    public static Object Load(string assetPath, string assetName)
    {
        ABResRef resRef = Create(assetPath);
        Object o = resRef.Load(assetName);
        resRef.Dispose();
        return o;
    }

    public static T Load<T>(string assetPath, string assetName) where T : Object
    {
        ABResRef resRef = Create(assetPath);
        T t = resRef.Load<T>(assetName);
        resRef.Dispose();
        return t;
    }

    public static Object LoadMainAssetPermanent(string assetPath)
    {
        ABResRef resRef = Create(assetPath);
        Object o = resRef.LoadMainAsset();
        return o;
    }

    public static T LoadMainAssetPermanent<T>(string assetPath) where T : Object
    {
        ABResRef resRef = Create(assetPath);
        T t = resRef.LoadMainAsset<T>();
        return t;
    }

    public static Object LoadPermanent(string assetPath, string assetName)
    {
        ABResRef resRef = Create(assetPath);
        Object o = resRef.Load(assetName);
        return o;
    }

    public static T LoadPermanent<T>(string assetPath, string assetName) where T : Object
    {
        ABResRef resRef = Create(assetPath);
        T t = resRef.Load<T>(assetName);
        return t;
    }

    public static AsyncOperation UnloadUnusedAssets()
    {
        // Keys are gathered first because the dictionary cannot be changed while it is being
        // enumerated.
        List<string> delKeys = new List<string>();
        foreach (var pair in allHandlers)
        {
            if (pair.Value.RefCnt <= 0)          
                delKeys.Add(pair.Key);          
        }
        for(int i = 0; i < delKeys.Count; i++)
        {
            ABHandler handler = allHandlers[delKeys[i]];
            allHandlers.Remove(delKeys[i]);
            // Unload(true) also destroys objects already loaded from the bundle, so anything
            // obtained through the non-permanent loaders goes with it.
            handler.Unload(true);
        }
        return Resources.UnloadUnusedAssets();
    }

    public static ABResRef Create(string assetPath)
    {       
        // Example: "Assets/UI/Login.prefab" gives the key "login"; folders are dropped, so
        // same-named files in different folders share one bundle.
        string bundleName = GetPath(assetPath);
        var fullPath = GetFullPath(assetPath);

        ABHandler handler;
        if (!allHandlers.TryGetValue(bundleName, out handler))
        {
            AssetBundle ab = AssetBundle.LoadFromFile(fullPath);
            // A missing file makes Create throw instead of returning a handle.
            if(null == ab)           
                throw new Exception(string.Format("Can't find named {0} assets.", assetPath));
            

            handler = new ABHandler(bundleName, assetPath, ab);
            allHandlers.Add(bundleName, handler);
        }
        return new ABResRef(handler);
    }

    private static string GetPath(string path)
    {
        // 统一命名格式
        path = Path.GetFileNameWithoutExtension(path);
        return path.ToLower();
    }

    private static string GetFullPath(string path)
    {
        // 统一命名格式
        path = GetPath(path);
        // Resolves abs/<key> in the local patch folder first, then in the package.
        return GFile.GetFullPath(ClientUtil.ABRootName + "/" + path);
    }

    private static Dictionary<string, ABHandler> allHandlers = new Dictionary<string, ABHandler>(System.StringComparer.OrdinalIgnoreCase);
}
