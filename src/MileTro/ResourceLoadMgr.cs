/*
 * Keeps one loader per resource key, advances pending loaders every frame, and disposes loaders
 * that have lost all their requests. LoadRequest.StartCreate reaches Load or LoadAsyn, which find
 * or create the key's loader, register the request and queue new loaders in allLoadinger. OnFrame,
 * subscribed by Init, calls DoLoad on queued loaders whose dependencies are loaded and drops those
 * that finish. UnLoad only marks a loader as a candidate; CheckAllMaybeUnloadedLoader disposes
 * candidates with no request left when unused assets are unloaded by hand or by the timer.
 */
using Swift;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MileTro
{
    public class ResourceLoadMgr
    {
        public static ResourceLoadMgr Instance = new ResourceLoadMgr();

        public enum LoadType
        {
            WWW,
            LoadFromFile
        }


        public static int MAX_NUMBER_OF_SIMULTANEOUT_LOAD = 10;

        public static LoadType loadMode = LoadType.LoadFromFile;

        /// <summary>
        /// Maps each key to its single loader, from creation until it is disposed for having no
        /// requests.
        /// </summary>
        private Dictionary<string, IResourceLoader> allLoader = new Dictionary<string, IResourceLoader>();
        /// <summary>
        /// Loaders still to be driven by DoLoad each frame, in creation order; a finished loader is
        /// removed.
        /// </summary>
        private LinkedList<IResourceLoader> allLoadinger = new LinkedList<IResourceLoader>();
        private bool isAutoUnload;
        private long lastAutoUnloadTime;
        private const long INTERVAL_AUTO_UNLOAD = 10000;//10000 = 10*1000 10秒钟
        private List<IResourceLoader> allMaybeUnloadedSet = new List<IResourceLoader>();
        public void Init()
        {
            StartUp.OnFrame += OnFrame;
        }
        public void Dispose()
        {

        }

        private IResourceLoader GetLoader(string key)
        {
            IResourceLoader loader = null;
            this.allLoader.TryGetValue(key, out loader);
            return loader;
        }

        private IResourceLoader SafeGetLoader(string key)
        {
            return SafeGetLoader(key, false);
        }


        private IResourceLoader SafeGetLoader(string key, bool syncLoad)
        {
            IResourceLoader loader = this.GetLoader(key);
            if (loader != null)
            {
                return loader;
            }
            // New loaders are ResourcesLoader instances; syncLoad is stored on a new loader only,
            // and an existing loader is returned unchanged.
            loader = new ResourcesLoader(key, syncLoad);
            this.allLoader.Add(key, loader);
            this.allLoadinger.AddLast(loader);
            return loader;
        }


        public void Load(LoadRequest req)
        {
            IResourceLoader loader = this.SafeGetLoader(req.Key);
            loader.RegisterRequest(req);
            // The loader stays in allLoadinger after this sync load; on the next frame its DoLoad
            // returns true at once and it is removed.
            loader.DoLoad(false);
        }

        public void LoadAsyn(LoadRequest req, bool syncLoad, bool frist = false)
        {
            this.SafeGetLoader(req.Key, syncLoad).RegisterRequest(req, frist);
        }


        public void UnLoad(LoadRequest req)
        {
            IResourceLoader loader = this.GetLoader(req.Key);
            if (loader != null)
            {
                // A loader is listed once as a candidate, and stays listed even if a new request
                // registers before the check.
                if (!allMaybeUnloadedSet.Contains(loader))
                {
                    allMaybeUnloadedSet.Add(loader);
                }
                loader.UnregisterRequest(req);
                return;
            }
        }

        public bool IsLoaded(string key)
        {
            IResourceLoader loader = this.GetLoader(key);
            return loader != null && loader.IsDone;
        }


        private void StartAllLoadinger()
        {
            if (allLoadinger.Count == 0)
            {
                return;
            }
            // count1 counts loaders still loading and count2 those that finished this frame;
            // either limit ends the pass. Example: with 25 new loaders whose dependencies are
            // done, the first frame starts ten, each returns false, so the pass stops and the rest
            // wait.
            int count1 = 0;
            int count2 = 0;
            var node = allLoadinger.First;
            while (node != null)
            {
                var loader = node.Value;
                // Loaders waiting on dependencies are skipped and count toward neither limit.
                if (!loader.CheckAllDepsDone())
                {
                    node = node.Next;
                    continue;
                }
                bool complete = loader.DoLoad(true);
                if (!complete)
                {
                    ++count1;
                    if (count1 >= MAX_NUMBER_OF_SIMULTANEOUT_LOAD)
                    {
                        return;
                    }
                    node = node.Next;
                    continue;
                }
                else
                {
                    ++count2;
                    // The next node is taken before removal, since a removed node no longer links
                    // to its neighbours.
                    var mayBeEmptyNode = node;
                    node = node.Next;
                    allLoadinger.Remove(mayBeEmptyNode);
                    if (count2 >= MAX_NUMBER_OF_SIMULTANEOUT_LOAD * 2)
                    {
                        return;
                    }
                    continue;
                }
            }
        }


        #region 缓存管理
        /// <summary>
        /// 开启或则关闭自动缓存回收机制
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableAutoUnloadUnusedAssets(bool enabled)
        {
            // Turning auto-unload off runs one unload pass at once.
            isAutoUnload = enabled;
            if (!isAutoUnload)
            {
                UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// 手动卸载{无引用的AB 无引用的依赖资源}
        /// </summary>
        /// <returns></returns>
        public AsyncOperation UnloadUnusedAssets()
        {
            CheckAllMaybeUnloadedLoader();
            // Resetting the timestamp makes the next automatic pass wait a full interval.
            lastAutoUnloadTime = TimeUtil.GetTime();
            return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 只卸载无引用的加载项
        /// </summary>
        public void UnLoadUnUsedAssetsOnly()
        {
            CheckAllMaybeUnloadedLoader();
            // Unlike UnloadUnusedAssets, this does not reset the auto-unload timer and does not
            // return the operation.
            Resources.UnloadUnusedAssets();
        }
        private bool CheckAllMaybeUnloadedLoader()
        {
            if (allMaybeUnloadedSet.Count == 0)
            {
                return false;
            }
            bool exec = false;
            for (int i = 0; i < allMaybeUnloadedSet.Count; ++i)
            {
                IResourceLoader loader = allMaybeUnloadedSet[i];
                // A candidate that still has requests is just dropped from the list; a later
                // UnLoad adds it back.
                if (!loader.HasRequest)
                {
                    // Disposal releases its bundle wrapper, and removal from both collections
                    // means a later request for the key creates a new loader.
                    loader.Dispose();
                    allLoadinger.Remove(loader);
                    allLoader.Remove(loader.Key);
                    exec = true;
                }
            }
            allMaybeUnloadedSet.Clear();
            return exec;
        }
        public void OnFrame()
        {
            StartAllLoadinger();
            if (isAutoUnload)
            {
                long now_msec = TimeUtil.GetTime();
                if (now_msec - lastAutoUnloadTime > INTERVAL_AUTO_UNLOAD)
                {
                    UnloadUnusedAssets();
                    lastAutoUnloadTime = now_msec;
                }
            }
            
        }
        #endregion


        public class Comparer0 : IComparer<ResourceUsageInfo>
        {
            public int Compare(ResourceUsageInfo tx, ResourceUsageInfo ty)
            {
                if (tx == ty)
                {
                    return 0;
                }
                // Orders by refCount, highest first; equal counts compare as 0. Example: counts 2
                // and 5 give res -3, so 1 is returned and the 5 sorts first.
                int res = tx.refCount - ty.refCount;
                if (res == 0)
                {
                    return 0;
                }
                return res <= 0 ? 1 : -1;
            }
        }

        public List<ResourceUsageInfo> GetResourcesUsageInfo()
        {
            List<ResourceUsageInfo> list = new List<ResourceUsageInfo>(allLoader.Count);
            foreach (var kv in allLoader)
            {
                list.Add(new ResourceUsageInfo(kv.Value));
            }
            list.Sort(new Comparer0());
            return list;
        }
    }

    public class ResourceUsageInfo
    {
        public string Key;
        public int refCount;

        public ResourceUsageInfo(IResourceLoader loader)
        {
            Key = loader.Key;
            // A snapshot: the count is the number of registered requests at creation and does not
            // follow later changes.
            refCount = loader.RequestCount;
        }

        public override string ToString()
        {
            return string.Format("{0, -20}\t{1}", Key, refCount);
        }
    }
}
