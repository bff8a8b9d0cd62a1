/*
 * Loads a single object through Unity's Resources API, using the bundle name from Info with a
 * trailing ".unity3d" removed, and wraps it in an AutoUnloadableAssetBundle that holds no real
 * bundle. The base class drives it like the other loaders: StartAsynLoad issues a
 * Resources.LoadAsync request and CheckAsynLoadCompleted polls it on each call.
 */
using System;

using UnityEngine;
using Swift;

namespace MileTro
{
    public class ResourcesLoader : IResourceLoader
    {
        private ResourceRequest resReq;
        private static readonly string RES_SUFFIX = ".unity3d";
        public ResourcesLoader(string key, bool syncLoad)
            : base(key, syncLoad, true)
        {
        }
        public override void Dispose()
        {
            if (State == STATE_DISPOSED)
            {
                return;
            }
            base.Dispose();
        }
        protected override bool CheckAsynLoadCompleted()
        {
            if (resReq != null && resReq.isDone)
            {
                // A missing asset still ends the load: State becomes loaded with Bundle null, and
                // every request receives null.
                if (null == resReq.asset)
                {
                    LogManager.Instance.Error("Failed to Load Asset {0} asynced.", Info.assetBundleName);
                }
                else
                {
                    Bundle = new AutoUnloadableAssetBundle(resReq.asset, this.Info);
                }

                State = STATE_LOADED;
                DoDoneCallback();
                return true;
            }

            DoProgressCallback();
            return false;

        }

        protected override void StopAsynLoad()
        {
            if (resReq != null)
            {
                resReq = null;
                if (null != Bundle)
                {
                    Bundle.Dispose();
                }
            }
            State = STATE_UNLOAD;
        }


        protected override void StartSynLoad()
        {
            string resPath = Info.assetBundleName;
            if (resPath.EndsWith(RES_SUFFIX))
            {
                // Example: "a/b.unity3d" becomes "a/b"; a name without the suffix is used as is.
                resPath = resPath.Substring(0, resPath.Length - RES_SUFFIX.Length);
            }

            UnityEngine.Object obj = Resources.Load(resPath, typeof(UnityEngine.Object));
            if (null == obj)
            {
                LogManager.Instance.Error("Failed to load {0} synced.", resPath);
                // On failure Bundle stays null, and _DoSynLoad still marks the loader loaded.
                return;
            }
            Bundle = new AutoUnloadableAssetBundle(obj, this.Info);
        }

        protected override void StartAsynLoad()
        {
            State = STATE_LOADING;
            string resPath = Info.assetBundleName;
            if (resPath.EndsWith(RES_SUFFIX))
            {
                resPath = resPath.Substring(0, resPath.Length - RES_SUFFIX.Length);
            }

            resReq = Resources.LoadAsync(resPath, typeof(UnityEngine.Object));
            if (resReq == null)
            {
                LogManager.Instance.Error("Failed to Load {0} asynced.", resPath);
            }
        }
    }
}
