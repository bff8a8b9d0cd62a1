/*
 * Path and name helpers for the bundle update flow, plus the comparisons that decide which bundles
 * to fetch. Paths join a root with the abs folder: remote, streaming assets or the local patch
 * cache. DiffManifest or FullDiff lists the bundles to consider, and DiffCaching checks them
 * against the cache map and tags each node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ABUtil
{
    /// <summary>
    /// Replaces '.' inside bundle names; AloneABName2RelativePath turns it back.
    /// </summary>
    static char EXT_C = '=';

    public static string RemoteVersionCfgPath
    {
        get
        {
            // While RemoteAssetBundlePath is null, string concatenation yields just "/clientcfg".
            return RemoteAssetBundlePath + "/" + ClientUtil.ClientCfg;
        }
    }

    public static string StreamingVersionCfgPath
    {
        get
        {
            return StreamingAssetBundlePath + "/" + ClientUtil.ClientCfg;
        }
    }

    public static string RemoteAssetBundleManifestPath
    {
        get
        {   
            return RemoteAssetBundlePath + "/" + ClientUtil.ABRootName;
        }
    }

    public static string RemoteAssetBundlePath { get; set; }

    public static string StreamingAssetBundlePath
    {
        get
        {
            return ClientUtil.StreamingAssetsPath + "/" + ClientUtil.ABRootName;
        }
    }

    public static string StreamingAssetManifest
    {
        get
        {
            return StreamingAssetBundlePath + "/" + ClientUtil.ABRootName;
        }
    }
    public static string CacheABPath
    {
        get
        {
            return ClientUtil.LocalPatchPath + "/" + ClientUtil.ABRootName;
        }
    }

    public static string CacheCfgPath
    {
        get
        {
            return CacheABPath + "/" + ClientUtil.CacheCfgFile;
        }
    }

    public static string Path2AssetBundleName(string path)
    {   
        // Example: "Assets/Abs/Fashion/skin.png" becomes "abs-fashion-skin=png"; the first 7
        // characters are cut without checking that they are "Assets/".
        return path.Substring("Assets/".Length).Replace('/', '-').Replace('.', EXT_C).ToLower();
    }

    public static string ABFileName2CachePath(string abname)
    {
        return CacheABPath + "/" + abname;
    }

    public static string ABFileName2RemotePath(string abName)
    {
        return RemoteAssetBundlePath + "/" + abName;
    }

    public static string ABFileName2StreamingPath(string abName)
    {
        return StreamingAssetBundlePath + "/" + abName;
    }

    public static string AloneABName2RelativePath(string abName)
    {
        // Reverses the name encoding, but case is not restored and any '-' that was in an original
        // name becomes '/'.
        return abName.Replace('-', '/').Replace(EXT_C, '.');
    }

    public static Dictionary<string, ABMetaNode> FullDiff(AssetBundleManifest remoteManifest)
    {
        string[] remoteAll = remoteManifest.GetAllAssetBundles();
        Dictionary<string, ABMetaNode> res = new Dictionary<string, ABMetaNode>();          
        foreach (var node in remoteAll)
        {
            ABMetaNode metaNode = new ABMetaNode();
            metaNode.name = node;
            metaNode.hash = remoteManifest.GetAssetBundleHash(node).ToString();
            res.Add(node, metaNode);
        }
        return res;
    }

    public static Dictionary<string, ABMetaNode> DiffManifest(AssetBundleManifest streamingManifest, AssetBundleManifest remoteManifest)
	{
		string[] remoteAll = remoteManifest.GetAllAssetBundles();           
		string[] streamingAllAbs = streamingManifest.GetAllAssetBundles();            
		// Bundles present only in the packaged manifest are not listed at all.
		var remoteExcpetStream = remoteAll.Except(streamingAllAbs);          
		var intersetRemoteAndStream = remoteAll.Intersect(streamingAllAbs);          
		Dictionary<string, ABMetaNode> res = new Dictionary<string, ABMetaNode>();          
		foreach (var node in remoteExcpetStream)
		{
			ABMetaNode metaNode = new ABMetaNode();
			metaNode.name = node;
			metaNode.hash = remoteManifest.GetAssetBundleHash(node).ToString();
			res.Add(node, metaNode);
		}

		foreach (var node in intersetRemoteAndStream)
		{              
			Hash128 remoteHash = remoteManifest.GetAssetBundleHash(node);
			Hash128 stramingHash = streamingManifest.GetAssetBundleHash(node);
			// Shared bundles with equal hashes are left out, since the packaged copy already
			// matches.
			if (remoteHash != stramingHash)
			{
				ABMetaNode metaNode = new ABMetaNode();
				metaNode.name = node;
				metaNode.hash = remoteHash.ToString();
				res.Add(node, metaNode);
			}
		}
		return res;
    }

	/// <summary>
	/// Works through tempTag: 2 means not cached, 1 means cached with an old hash (which is updated
	/// in place) and 0 means cached and current. The result holds the 2 and 1 nodes, then every
	/// caching node still at -1, meaning cached but absent from diff. Example: diff {a,b} with
	/// caching {b with an old hash, c} gives a:2, b:1, c:-1. Because the nodes are mutated, caching
	/// ends up carrying the new hashes.
	/// </summary>
	public static List<ABMetaNode> DiffCaching(Dictionary<string, ABMetaNode> diff, Dictionary<string, ABMetaNode> caching)
    {
		List<ABMetaNode> temp = new List<ABMetaNode>();
		foreach (var kvp in diff)
		{		
			if (!caching.TryGetValue(kvp.Key,out var cachingAB))
			{
				cachingAB = kvp.Value;
				cachingAB.tempTag = 2;
				temp.Add(cachingAB);
			}
			else if(cachingAB.hash != kvp.Value.hash)
            {
				cachingAB.hash = kvp.Value.hash;
				cachingAB.tempTag = 1;
				temp.Add(cachingAB);
            }
			else
            {
				cachingAB.tempTag = 0;
            }
		}

		foreach (var kvp in caching)
        {
			if (kvp.Value.tempTag == -1)
            {
				temp.Add(kvp.Value);
            }
        }

		return temp;

	}

    public static bool SafeWrite(string path, byte[] bytes)
    {
		// Up to 10 immediate attempts; success needs the file to exist with exactly bytes.Length
		// bytes, and an exception only uses up an attempt.
		var retryCnt = 10;
		while(retryCnt > 0)
        {
			try
			{
				File.WriteAllBytes(path, bytes);
				FileInfo info = new FileInfo(path);
				if (info.Exists && info.Length == bytes.Length)
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			retryCnt--;
		}
		return false;
    }

	/// <summary>
	/// Any exception is swallowed, so the caller cannot tell whether the file is gone.
	/// </summary>
	public static void SafeDelete(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception)
		{

		}
	}

	public static string GetNameFromAloneAssetBundle(string abname)
    {
		// Example: "abs-ui-login=prefab" gives "login"; with no '-', LastIndexOf returns -1, so
		// start is 0.
		int start = abname.LastIndexOf('-') + 1;
		int end = abname.LastIndexOf(EXT_C);
		// 只有文件夹下一个资源的情况
		// eg abs:100 abs-fashionmisc-skin=4
		if (end == -1)
			end = abname.Length;
		return abname.Substring(start, end - start);
    }
}
