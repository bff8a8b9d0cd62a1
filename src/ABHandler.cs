/*
 * Owns one loaded AssetBundle and tracks which ABResRef handles still use it; RefCnt is the number
 * of distinct registered handles. The asset named the same as the bundle is treated as its main
 * asset and is cached after its first load, whichever load method fetched it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ABHandler
{
    public int RefCnt { get { return allRefs.Count; } }

    private Object mainAsset = null;
    private AssetBundle ab = null;

    public string bundleName;
    public string assetPath;
    public bool isUnload = false;

    private HashSet<ABResRef> allRefs = new HashSet<ABResRef>();

    public ABHandler(string bundleName, string assetPath, AssetBundle ab)
    {
        this.bundleName = bundleName;
        this.assetPath = assetPath;
        this.ab = ab;
    }

    public Object LoadMainAsset()
    {
        if (mainAsset != null)
            return mainAsset;

        if (null == ab)
            return null;

        Object obj = ab.LoadAsset(bundleName);
        mainAsset = obj;
        return obj;
    }

    public T LoadMainAsset<T>() where T : Object
    {
        // A cached main asset of another type is not reused: the asset is loaded again as T and
        // replaces the cache.
        if (mainAsset != null && mainAsset is T)
            return (T)mainAsset;

        if (null == ab)
            return null;

        T t = (T)ab.LoadAsset(bundleName, typeof(T));
        mainAsset = t;
        return t;
    }

    public Object Load(string assetName)
    {
        if (null == ab)
            return null;
        
        Object obj = ab.LoadAsset(assetName);
        if (assetName == bundleName)
            mainAsset = obj;
        return obj;
    }

    public T Load<T>(string assetName) where T : Object
    {
        if (null == ab)
            return null;


        T t = ab.LoadAsset<T>(assetName);
        if (assetName == bundleName)
            mainAsset = t;
        return t;
    }

    public void Unload(bool destoryAllObject)
    {
        // The flag makes repeat calls no-ops, and it is set even when ab is null.
        if (isUnload)
            return;

        isUnload = true;
        // With false, loaded objects stay alive, so the cached main asset is kept.
        if (destoryAllObject)
            mainAsset = null;

        if (null != ab)          
            ab.Unload(destoryAllObject);
    }

    public void AddRef(ABResRef resRef)
    {
        allRefs.Add(resRef);
    }

    public void DelRef(ABResRef resRef)
    {
        allRefs.Remove(resRef);
    }
}
