/*
 * A client-side handle for one resource key: StartCreate hands it to ResourceLoadMgr, the shared
 * loader then calls DoWhenProgressed and DoWhenLoaded, and the read methods fetch assets from the
 * bundle it received. Reads throw before loading finishes or after Dispose. Dispose is one-way: it
 * detaches from the loader, destroys any instance made by InstantiateObject, and notifies
 * DisposeCallback.
 */
using System;
using UnityEngine;

namespace MileTro
{
    public class LoadRequest
    {
        public string Key { get; private set; }
        private AutoUnloadableAssetBundle AssetBundle;
        //在异步加载资产时的进度，类型很情况下的合并进度在PreLoading中
        public float Progress { get; private set; }
        public bool IsDone { get; private set; }
        public event Action LoadedCallback;
        public event Action<LoadRequest> DisposeCallback;

        public string[] Deps { get; set; }

        public PreLoading preLoading;
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// syncLoad is passed on to the loader for the key only when this request creates it; it
        /// does not make this request load synchronously.
        /// </summary>
        public LoadRequest(string key, bool syncLoad)
        {
            Key = key;
            IsDisposed = false;
            IsInstantiated = false;
            SyncLoad = syncLoad;
        }

        public LoadRequest(string key)
        {
            Key = key;
            IsDisposed = false;
            IsInstantiated = false;
            SyncLoad = false;
        }
        //释放AB资源，同时可能释放被依赖资源
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            if (preLoading != null)
            {
                preLoading.Dispose();
                preLoading = null;
            }
            // The loader is not released here; ResourceLoadMgr only marks it as a candidate and
            // disposes it later if no request remains.
            ResourceLoadMgr.Instance.UnLoad(this);
            if (IsInstantiated && InstantiatedObject != null)
            {
                UnityEngine.Object.Destroy(InstantiatedObject);
                InstantiatedObject = null;
            }
            if (DisposeCallback != null)
            {
                DisposeCallback(this);
            }
            State = null;
        }

        public object State;
        private bool SyncLoad;
        //assetbundle开始创建，第一次创建一个Key对应的Assetloader
        public void StartCreate(bool asynMode, bool frist = false)
        {
            if (IsDisposed)
            {
                throw new Exception("load request is disposed");
            }
            // Resetting IsDone and Progress lets a request be started again; a disposed one throws
            // instead.
            IsDone = false;
            Progress = 0f;

            if (!asynMode)
            {
                // The sync path loads before returning, so the loader's done callback has already
                // set IsDone when this call ends.
                ResourceLoadMgr.Instance.Load(this);
                return;
            }

            // The async path only registers with the loader; ResourceLoadMgr advances it each
            // frame.
            ResourceLoadMgr.Instance.LoadAsyn(this, SyncLoad, frist);
        }
        //以下两个Do方法是IResourceLoader回调用的
        public void DoWhenProgressed(float progress)
        {
            if (IsDisposed)
            {
                return;
            }
            Progress = progress;
        }

        public void DoWhenLoaded(AutoUnloadableAssetBundle bundle)
        {
            if (IsDisposed)
            {
                return;
            }
            Progress = 1f;
            IsDone = true;
            // The bundle is stored before LoadedCallback runs, so handlers can read assets
            // immediately.
            this.AssetBundle = bundle;
            if(LoadedCallback != null)
                LoadedCallback();
        }

        //以下方法都是包裹对asset的读取操作

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            CheckFinish();
            // A load that finished without a bundle leaves AssetBundle null, so reads return null
            // instead of throwing.
            if (AssetBundle == null)
            {
                return null;
            }
            return AssetBundle.LoadAsync(name, type);
        }

        public UnityEngine.Object Load()
        {
            return Load("main", typeof(UnityEngine.Object));
        }

        public UnityEngine.Object Load(string name)
        {
            return Load(name, typeof(UnityEngine.Object));
        }

        public UnityEngine.Object Load(string name, Type type)
        {
            CheckFinish();
            if (AssetBundle == null)
            {
                return null;
            }
            return AssetBundle.Load(name, type);
        }

        public UnityEngine.Object[] LoadAll()
        {
            CheckFinish();
            if (AssetBundle == null)
            {
                return null;
            }
            return AssetBundle.LoadAll();
        }


        //对非脚本游戏物体预制件创建的实例提供隔离性删除方案
        private bool IsInstantiated;
        private GameObject InstantiatedObject;
        public GameObject InstantiateObject()
        {
            CheckFinish();
            if (AssetBundle == null)
            {
                return null;
            }
            // Only one instance exists per request; repeated calls return it, and Dispose destroys
            // it.
            if (IsInstantiated)
            {
                return InstantiatedObject;
            }
            IsInstantiated = true;
            InstantiatedObject = AssetBundle.InstantiateObject();
            return InstantiatedObject;
        }

        public UnityEngine.Object mainAsset
        {
            get
            {
                // Unlike the Load methods this property does not check IsDone, so it returns null
                // before loading finishes.
                if (AssetBundle == null)
                {
                    return null;
                }
                else
                {
                    return AssetBundle.mainAsset;
                }
            }
        }

        private void CheckFinish()
        {
            if ((!IsDone) || IsDisposed)
            {
                throw new Exception(string.Format("Can't load asset from AssetBundle({0})", Key));
            }
        }
    }
}
