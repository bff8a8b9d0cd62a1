/*
 * Base for loaders that fetch one resource key and share the result with every LoadRequest
 * registered for it. State moves from STATE_UNLOAD to STATE_LOADING on an async start and then to
 * STATE_LOADED, or straight to loaded on a sync load, and Dispose sets STATE_DISPOSED.
 * ResourceLoadMgr calls DoLoad once per frame, which hands off to the subclass's start, poll and
 * stop hooks. When loading ends, DoDoneCallback passes the wrapped bundle to each registered
 * request, and a request registered afterwards is answered at once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Swift;

namespace MileTro
{
    public abstract class IResourceLoader
    {
        public string Key { get; protected set; }
        protected AutoUnloadableAssetBundle Bundle { get; set; }
        protected List<LoadRequest> requestSet { get; set; }
        
        protected bool syncLoad;

        protected const int STATE_UNLOAD = 0;
        protected const int STATE_LOADING = 1;
        protected const int STATE_ASSET_LOADING = 2;
        protected const int STATE_LOADED = 3;
        protected const int STATE_DISPOSED = 4;
        protected int State;
        protected AssetBundleInfo Info;
        protected List<string> deps;
        protected bool isDepsDone;

        public bool IsDone
        {
            get
            {
                return State == STATE_LOADED;
            }
        }

        public bool HasRequest
        {
            get
            {
                return requestSet.Count != 0;
            }
        }
        public int RequestCount
        {
            get
            {
                return requestSet.Count;
            }
        }
        

        /// <param name="key"></param>
        /// <param name="syncLoad">是否创建完checknum后就加载？</param>
        public IResourceLoader(string key, bool syncLoad, bool log)
        {
            this.Key = key;
            this.syncLoad = syncLoad;
            requestSet = new List<LoadRequest>();
            Bundle = null;
            State = STATE_UNLOAD;
            deps = new List<string>();
            isDepsDone = false;

            // Info comes from ResourceMgr for the key; when it is missing and log is true the
            // constructor throws, and every loader shown passes true.
            Info = ResourceMgr.Instance.GetResInfo(this.Key);
            if (Info == null & log)
            {
                throw new NullReferenceException(string.Format("Can't found resource({0})", Key));
            }
        }

        public virtual void Dispose()
        {
            if (State == STATE_DISPOSED)
            {
                return;
            }
            State = STATE_DISPOSED;
            if (Bundle != null)
            {
                Bundle.Dispose();
                Bundle = null;
            }
        }
		
        /// <summary>
        /// Only whole steps are reported: 1 once loaded or once Bundle is set, 0 otherwise, so an
        /// async load in flight reads 0 until it finishes.
        /// </summary>
        public virtual float Progress
        {
            get
            {
                // CheckState only logs when the loader is already disposed; execution continues.
                CheckState(STATE_DISPOSED);
                if (IsDone)
                {
                    return 1f;
                }
                if (State == STATE_UNLOAD)
                {
                    return 0f;
                }
                if (Bundle != null)
                {
                    return 1f;
                }
                return 0f;
            }
        }
		
        
        public void RegisterRequest(LoadRequest req, bool frist = false)
        {
            CheckState(STATE_DISPOSED);
            // A duplicate is logged and ignored, so each request appears once; frist puts it ahead
            // of earlier requests in callback order.
            if (requestSet.Contains(req))
            {
                LogManager.Instance.Error("Duplicated request is registered from {0}.", req.Key);
                return;
            }
            if (frist)
            {
                requestSet.Insert(0, req);
            }
            else
            {
                requestSet.Add(req);
            }
            if (req.Deps != null)
            {
                // Dependencies of all requests are merged without duplicates into one list that
                // gates loading.
                for (int i = 0; i < req.Deps.Length; ++i)
                {
                    if (!deps.Contains(req.Deps[i]))
                    {
                        deps.Add(req.Deps[i]);
                    }
                }
            }

            CheckAllDepsDone();

            //已经完成后，不需要等到加载
            //可能没回调过
            if (IsDone)
            {
                DoDoneCallback(req);
            }
        }

        public void UnregisterRequest(LoadRequest req)
        {
            CheckState(STATE_DISPOSED);
            if (requestSet.Contains(req))
            {
                requestSet.Remove(req);
                return;
            }
        }

        public bool CheckAllDepsDone()
        {
            // The true result is cached, so dependencies merged in by later registrations are not
            // checked again once it is set.
            if (isDepsDone)
            {
                return true;
            }
            for (int i = 0; i < deps.Count; ++i)
            {
                // A dependency counts as done only when ResourceLoadMgr holds a finished loader
                // for its key.
                if (!ResourceLoadMgr.Instance.IsLoaded(deps[i]))
                {
                    return false;
                }
            }
            isDepsDone = true;
            return isDepsDone;
        }
        public bool DoLoad(bool asyn = true)
        {
            CheckState(STATE_DISPOSED);
            if (State == STATE_LOADED)
            {
                return true;
            }
            // A sync call finishes an async load already in flight if it is complete; otherwise it
            // abandons it through StopAsynLoad and loads again synchronously. Either way it
            // returns true.
            if (!asyn)
            {
                if (State == STATE_LOADING)
                {
                    if (CheckAsynLoadCompleted())
                    {
                        return true;
                    }
                    StopAsynLoad();
                }
                _DoSynLoad();
                return true;
            }
            //从初始状态开始只会一步一步往前推进，不应出现中间的状态
            if (State == STATE_UNLOAD)
            {
                // The first async call only starts loading and reports false; later calls poll
                // CheckAsynLoadCompleted until it returns true.
                StartAsynLoad();
                return false;
            }
            return CheckAsynLoadCompleted();
        }

        protected virtual void CheckState(int state)
        {
            if (State == state)
            {
                LogManager.Instance.Error("Cur state {0} of {1} is wrong", State, Key);
            }
        }

        protected virtual void DoProgressCallback(LoadRequest _request = null)
        {
            if (_request == null)
            {
                for (int i = 0; i < requestSet.Count; ++i)
                {
                    requestSet[i].DoWhenProgressed(Progress);
                }
            }
            else
            {
                _request.DoWhenProgressed(Progress);
            }
        }

        protected virtual void DoDoneCallback(LoadRequest _request = null)
        {
            if (Bundle == null)
            {
                LogManager.Instance.Error("加载完后，没有AssetBundle{0}", Key);
            }
            if (_request == null)
            {
                // The copy lets callbacks dispose their requests, which removes them from
                // requestSet through ResourceLoadMgr.UnLoad, without breaking this loop.
                List<LoadRequest> list = new List<LoadRequest>(requestSet);
                foreach(var item in list)                               
                {
                    item.DoWhenLoaded(Bundle);
                }
            }
            else
            {
                _request.DoWhenLoaded(Bundle);
            }
        }

        protected void _DoSynLoad()
        {
            StartSynLoad();
            // The state becomes loaded even when StartSynLoad left Bundle null.
            State = STATE_LOADED;
            DoDoneCallback();
        }

        protected abstract void StartSynLoad();
        protected abstract void StartAsynLoad();
        protected abstract bool CheckAsynLoadCompleted();
        protected abstract void StopAsynLoad();
        
    }
}
