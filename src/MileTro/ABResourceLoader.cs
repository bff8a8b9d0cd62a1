/*
 * Loads one asset bundle from disk, preferring the local patch folder over streaming assets when
 * ResourceMgr reports the file there, and wraps the result in an AutoUnloadableAssetBundle. The
 * base class drives it: StartAsynLoad issues a LoadFromFileAsync request, CheckAsynLoadCompleted
 * is polled until that request finishes, and StartSynLoad loads in place. The pending request in
 * abRequest is the only state held here, and every path that finishes or abandons it sets it back
 * to null.
 */
using UnityEngine;
using Swift;

namespace MileTro
{
    /// <summary>
    /// 加载AssetBundle的Loader
    /// </summary>
    public class ABResourceLoader : IResourceLoader
    {
        /// <summary>
        /// Holds the request from StartAsynLoad until CheckAsynLoadCompleted consumes it or
        /// StopAsynLoad or Dispose abandons it.
        /// </summary>
        private AssetBundleCreateRequest abRequest;
        public ABResourceLoader(string key, bool syncLoad)
            : base(key, syncLoad, true)
        {
        }
        public override void Dispose()
        {
            // The early return keeps a second Dispose from touching the request again;
            // base.Dispose guards Bundle on its own.
            if (State == STATE_DISPOSED)
            {
                return;
            }
            if (abRequest != null)
            {
                // Only a request that was never consumed reaches here, so its bundle has no
                // wrapper yet and is unloaded directly; false keeps already loaded objects alive.
                if (abRequest.assetBundle != null)
                    abRequest.assetBundle.Unload(false);
                abRequest = null;
            }
            base.Dispose();
        }
        protected override bool CheckAsynLoadCompleted()
        {
            if (abRequest.isDone)
            {
                AssetBundle assetBundle = abRequest.assetBundle;
                // A failed load is still marked loaded below with Bundle left null, so
                // DoDoneCallback logs it and hands null to every request.
                if (null != assetBundle)
                {
                    Bundle = new AutoUnloadableAssetBundle(assetBundle, this.Info);
                }
                else
                {
                    LogManager.Instance.Error("Failed to load AssetBundle {0}", Key);
                }

                abRequest = null;
                State = STATE_LOADED;
                DoDoneCallback();
                return true;
            }
            else
            {
                DoProgressCallback();
                return false;
            }
        }
        protected override void StopAsynLoad()
        {
            if (abRequest != null)
            {
                // Reading assetBundle waits for a request still in progress to finish, so the
                // bundle it creates is unloaded before the request is dropped to avoid leaking it.
                AssetBundle pendingBundle = abRequest.assetBundle;
                if (pendingBundle != null)
                {
                    pendingBundle.Unload(false);
                }
                abRequest = null;
            }
            State = STATE_UNLOAD;
        }
        protected override void StartSynLoad()
        {
            LogManager.Instance.Debug("Load {0} synced.", Info.assetBundleName);
            
            AssetBundle ab = null;

            // The patch copy wins when present, so a patched bundle overrides the one shipped in
            // streaming assets; StartAsynLoad makes the same choice.
            if (ResourceMgr.Instance.ExistInLocalPatch("AllRes/" + Info.assetBundleName))
            {
                ab = AssetBundle.LoadFromFile(ResourcePathUtil.LocalPatchPath + "/AllRes/" + Info.assetBundleName);
            }
            else
            {
                ab = AssetBundle.LoadFromFile(ResourcePathUtil.StreamingAssetsPath + "/AllRes/" + Info.assetBundleName);
            }
            

            Bundle = new AutoUnloadableAssetBundle(ab, this.Info);
        }

        protected override void StartAsynLoad()
        {
            LogManager.Instance.Debug("Load {0} asynced.", Info.assetBundleName);
            State = STATE_LOADING;
            if (ResourceMgr.Instance.ExistInLocalPatch("AllRes/" + Info.assetBundleName))
            {
            
                abRequest = AssetBundle.LoadFromFileAsync(ResourcePathUtil.LocalPatchPath + "/AllRes/" + Info.assetBundleName);
            }
            else
            {
                abRequest = AssetBundle.LoadFromFileAsync(ResourcePathUtil.StreamingAssetsPath + "/AllRes/" + Info.assetBundleName);
            }
        }
    }
}
