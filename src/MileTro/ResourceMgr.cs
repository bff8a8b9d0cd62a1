/*
 * Reads game files and creates asset load requests through a static Instance. File reads prefer
 * the local patch directory and fall back to the package zip opened by InitApk. LoadResourceCfgs
 * reads the AllRes index into allResInfos, which GetResInfo queries and the Preloading request
 * variants use to load dependencies first. Each Create method runs afterCreate before loading
 * starts and afterLoad either before returning or from LoadedCallback. Unloading and usage reports
 * are passed to ResourceLoadMgr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Swift;
using Swift.Lib;
using UnityEngine;

namespace MileTro
{
	public class ResourceMgr
	{
		public static ResourceMgr Instance = new ResourceMgr();

		public Dictionary<string, AssetBundleInfo>	allResInfos;

		const string AllResCfg = "AllRes/AllRes.json";
		/// <summary>
		/// Null until InitApk runs; the package read and exist methods call it directly.
		/// </summary>
		Swift.Lib.ZipFile			apk;
		Dictionary<string, string> resPackInfos;

		protected ResourceMgr() { }

		public void Init()
		{
		}

		public void InitApk()
		{
			// A repeated call keeps the open zip instead of reopening it.
			if (apk == null)
				apk = new Swift.Lib.ZipFile(Application.dataPath, false);
		}

		public void Dispose()
		{
			// ResourceLoadMgr is disposed before the zip is closed; the field is reset to null so
			// InitApk can open the zip again.
			ResourceLoadMgr.Instance.Dispose();

			if (apk != null)
			{
				apk.Dispose();
				apk = null;
			}
		}

		public void ResourcePrepareOK()
		{
			ResourceLoadMgr.Instance.Init();
		}

		//提供给游戏Module调用的接口
		public AssetBundleInfo GetResInfo(string key)
		{
			// Null before LoadResourceCfgs has parsed the index, and for a key not in it.
			if (allResInfos == null)
			{
				return null;
			}

			AssetBundleInfo info;
			if (allResInfos.TryGetValue(key, out info) == true)
			{
				return info;
			}
			else
			{
				return null;
			}
        }

		public string GetEditorResInfo(string key) {
			return "";
		}

		///加载assetbundle的索引文件
		public void LoadResourceCfgs()
		{
			// If the file is in neither place, ReadBytes returns null and allResInfos keeps its
			// previous value.
			var bytes = ReadBytes(AllResCfg);
			TryParseResourceInfos(bytes);
		}

		void ParseEditorRes()
		{
		}

		void TryParseResourceInfos(byte[] bytes)
		{
			if (bytes == null)
				return;

			allResInfos = Swift.SerializeUtil.BinaryDeserialize<Dictionary<string, AssetBundleInfo>>(bytes);
		}

		public byte[] ReadBytes(string path)
		{
			// The local patch wins: a path present in both places is read from the patch
			// directory.
			if (ExistInLocalPatch(path))
			{
				return ReadBytesFromLocalPatch(path);
			}
			else if (ExistInPackage(path))
			{
				return ReadBytesFromPackage(path);
			}
			else
			{
				return null;
			}
		}

		public string ReadString(string path)
		{
			return ReadString(path, Encoding.UTF8);
		}

		public string ReadString(string path, Encoding encoding)
		{
			// For a path in neither place ReadBytes gives null, and Encoding.GetString throws
			// ArgumentNullException on null, so check Exist first.
			var bytes = ReadBytes(path);
            return encoding.GetString(bytes);
            
		}

		public bool Exist(string path)
		{
			return ExistInLocalPatch(path) || ExistInPackage(path);
		}

		//本地补丁
		public byte[] ReadBytesFromLocalPatch(string path)
		{
			string fullPath = ResourcePathUtil.LocalPatchPath + "/" + path;
			// EscapeBom gets the relative path as well as the bytes read from the patch path.
			return TalteBex.BytesUtil.EscapeBom(path, File.ReadAllBytes(fullPath));
		}

		public string GetFilePathInLocalPatch(string path)
		{
			return ResourcePathUtil.LocalPatchPath + "/" + path;
		}

		public bool ExistInLocalPatch(string path)
		{
			string fullPath = ResourcePathUtil.LocalPatchPath + "/" + path;
			return File.Exists(fullPath);
		}

		//内置资源
		public byte[] ReadBytesFromPackage(string path)
		{
			// The relative path is mapped through GetAssetPath before it is looked up in the zip.
			return TalteBex.BytesUtil.EscapeBom(path, apk.ReadFile(ResourcePathUtil.GetAssetPath(path)));
		}

		public bool ExistInPackage(string path)
		{
			return apk.ExistFile(ResourcePathUtil.GetAssetPath(path));
		}

		#region  创建资源请求
		public LoadRequest CreateRequestSyn(string key, Action<LoadRequest> afterCreate, Action<LoadRequest> afterLoad, object state = null)
        {
            // Runs afterCreate, sets State, loads with StartCreate(false, false), then runs
            // afterLoad, all before returning.
            LoadRequest req = new LoadRequest(key);
            if (afterCreate != null)
                afterCreate(req);

            req.State = state;
            req.StartCreate(false, false);
            
            if (afterLoad != null)
                afterLoad(req);

            return req;
        }

        public IEnumerator CreateRequestSynPreloading(string key, Action<LoadRequest> afterCreate, Action<LoadRequest> afterLoad, object state = null)
        {
            LoadRequest req = new LoadRequest(key);
            if (afterCreate != null)
                afterCreate(req);

            req.State = state;

            // Dependencies listed in the index are gathered into a PreLoading and loaded through a
            // StartUp coroutine; this coroutine waits for them before creating the request itself.
            var info = GetResInfo(key);
            if (info != null && info.depends != null && info.depends.Length > 0)
            {
                PreLoading depLoading = new PreLoading();
                req.preLoading = depLoading;
                for(int i=0; i < info.depends.Length; i++)
                {
                    depLoading.Add(info.depends[i], null);
                }
                yield return StartUp.Instance.StartCoroutine(depLoading.LoadSync(f => { }));
            }
            req.StartCreate(false, false);

            if (afterLoad != null)
                afterLoad(req);
        }

        public LoadRequest CreateRequestAsyn(string key, Action<LoadRequest> afterCreate, Action<LoadRequest> afterLoad, object state = null, bool frist = false)
        {
            LoadRequest req = new LoadRequest(key);
            if (afterCreate != null)
                afterCreate(req);

            req.State = state;
            // afterLoad is hooked to LoadedCallback before StartCreate runs, so it is in place
            // from the moment loading starts.
            req.LoadedCallback += () =>
            {
                if (afterLoad != null)
                    afterLoad(req);
            };
            req.StartCreate(true, frist);

            return req;
        }

        public LoadRequest CreateRequestAsynPreloading(string key, Action<LoadRequest> afterCreate, Action<LoadRequest> afterLoad, object state = null)
        {
            LoadRequest req = new LoadRequest(key);
            if (afterCreate != null)
                afterCreate(req);

            req.State = state;

            req.LoadedCallback += () =>
            {
                if (afterLoad != null)
                    afterLoad(req);
            };
            // With dependencies, StartCreate runs only when their Load completes, so the returned
            // request may not have started yet; without dependencies it starts at once.
            var info = GetResInfo(key);
            if (info != null && info.depends != null && info.depends.Length > 0)
            {
                PreLoading depLoading = new PreLoading();
                req.preLoading = depLoading;
                for (int i = 0; i < info.depends.Length; i++)
                {
                    depLoading.Add(info.depends[i], null);
                }
                depLoading.Load(() =>
                {
                    req.StartCreate(true, false);
                }, null);
            }
            else
            {
                req.StartCreate(true, false);
            }

            return req;
        }

		#endregion

		public void EnableAutoUnloadUnusedAssets(bool enabled)
		{
			ResourceLoadMgr.Instance.EnableAutoUnloadUnusedAssets(enabled);
		}

		//强制卸载接口
		public AsyncOperation UnloadUnusedAssets()
		{
			return ResourceLoadMgr.Instance.UnloadUnusedAssets();
		}

		public void UnLoadUnUsedAssetsOnly()
		{
			ResourceLoadMgr.Instance.UnLoadUnUsedAssetsOnly();
		}

		public string BuildResourcesUsageInfoString()
		{
			List<ResourceUsageInfo> infos = ResourceLoadMgr.Instance.GetResourcesUsageInfo();
			// One line per usage entry, each ending in "\n"; an empty list gives an empty string.
			StringBuilder sb = new StringBuilder();
			foreach(var info in infos)
			{
				sb.Append(info.ToString());
				sb.Append("\n");
			}
			return sb.ToString();
		}
	}
}
