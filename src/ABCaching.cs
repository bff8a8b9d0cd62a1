/*
 * Persists a JSON record of the bundle files held in the local cache folder. Save stores each
 * node's name and hash together with the file's current size and last-write time. Read rebuilds
 * the name-to-node map and drops any entry whose file no longer matches both values. The record
 * sits inside the cache folder, so CleanCache removes it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ABCaching
{
	/// <summary>
	/// Local time to the whole second, stored as text so that Read compares strings.
	/// </summary>
	const string LastWriteFormat = "yyyy-MM-dd_HH:mm:ss";

	public void Init()
    {
		if (!Directory.Exists(ABUtil.CacheABPath))
			Directory.CreateDirectory(ABUtil.CacheABPath);
	}

	public void CleanCache()
	{
		if (Directory.Exists(ABUtil.CacheABPath))		
			Directory.Delete(ABUtil.CacheABPath, true);
	}

	public Dictionary<string, ABMetaNode> Read()
	{
		Dictionary<string, ABMetaNode> cachingNodes = new Dictionary<string, ABMetaNode>();
		if (!File.Exists(ABUtil.CacheCfgPath))
		{				
			return cachingNodes;
		}

		ABCacheCfg cfg = null;
		try
		{
			byte[] bytes= File.ReadAllBytes(ABUtil.CacheCfgPath);
			cfg = JsonUtility.FromJson<ABCacheCfg>(Encoding.UTF8.GetString(bytes));
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.ToString());
			return cachingNodes;
		}

		if (cfg == null)
			return cachingNodes;

		if (cfg.myFiles == null || cfg.myFiles.Length == 0)
			return cachingNodes;

		foreach (var abCfg in cfg.myFiles)
		{
			// Entries that fail the check are left out, so their bundles count as not cached.
			if (CheckFileValid(abCfg))
			{
				ABMetaNode node = new ABMetaNode();
				node.name = abCfg.name;
				node.hash = abCfg.hash;
				// This loop is outside the try, so a name repeated in the record makes Add throw
				// to the caller.
				cachingNodes.Add(abCfg.name, node);
			}
		}

		return cachingNodes;
	}

	bool CheckFileValid(ABFile abf)
    {
		FileInfo info = new FileInfo(ABUtil.ABFileName2CachePath(abf.name));			
		if (!info.Exists)
			return false;

		if (info.Length <= 0)
			return false;

		if (info.Length != abf.length)			
				return false;

		// Any write to the file after Save changes its time and invalidates the entry, even if the
		// content is unchanged.
		if (info.LastWriteTime.ToString(LastWriteFormat) != abf.lastWriteTime)		
			return false;
		return true;
	}

	public bool Save(Dictionary<string, ABMetaNode> nodes)
	{
		// An empty map means nothing is cached: the record is removed and this counts as success.
		if (nodes == null || nodes.Count == 0)
		{
			ABUtil.SafeDelete(ABUtil.CacheCfgPath);
			return true;
		}
		byte[] cacheBytes = null;
		try
		{
			ABCacheCfg cfg = new ABCacheCfg();
			List<ABFile> abFileList = new List<ABFile>();
			foreach (var kvp in nodes)
			{
				ABMetaNode node = kvp.Value;
				ABFile file = new ABFile();
				file.name = node.name;
				file.hash = node.hash;
				FileInfo info = new FileInfo(ABUtil.ABFileName2CachePath(node.name));
				// One missing or empty file aborts the whole save before anything is written, so
				// the previous record stays.
				if (!info.Exists)
				{
					return false;
				}
				if (info.Length == 0)
				{
					return false;
				}

				file.length = info.Length;
				string lastWrite = info.LastWriteTime.ToString(LastWriteFormat);
				file.lastWriteTime = lastWrite;
				abFileList.Add(file);
			}

			cfg.myFiles = abFileList.ToArray();
			string cfgStr = JsonUtility.ToJson(cfg, true);
			cacheBytes = Encoding.UTF8.GetBytes(cfgStr);
			if (cacheBytes == null || cacheBytes.Length == 0)
			{
				return false;
			}
		}
		catch (Exception)
		{
			return false;
		}
		return ABUtil.SafeWrite(ABUtil.CacheCfgPath, cacheBytes);
	}

	[Serializable]
	class ABFile
    {
		public string name;
		public string hash;
		public string lastWriteTime;
		public long length;
	}

	[Serializable]
	class ABCacheCfg
    {
		public ABFile[] myFiles;
    }

}
