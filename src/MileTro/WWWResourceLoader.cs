/*
 * Loads an asset bundle through Unity's WWW class, from the local patch folder when ResourceMgr
 * reports the file there and from streaming assets otherwise, and wraps it in an
 * AutoUnloadableAssetBundle. A WWW that finishes with neither a bundle nor an error is checked
 * again on later polls, up to tryTimes checks in all, before it is logged as failed. Whatever the
 * outcome, the finished WWW is disposed and the loader is marked loaded. The sync path instead
 * reads the bytes through ResourceMgr and loads them from memory.
 */
using System;

using UnityEngine;
using Swift;

namespace MileTro
{
    public class WWWResourceLoader : IResourceLoader
    {
        /// <summary>
        /// Copied into each loader when it is constructed, so changing it affects only loaders
        /// created afterwards.
        /// </summary>
        public static int tryTimes = 5;
        protected WWW WWW;
        private int _tryTimes;
        public WWWResourceLoader(string key, bool syncLoad)
            : base(key, syncLoad, true)
        {
            _tryTimes = tryTimes;
        }
        public override void Dispose()
        {
            if (State == STATE_DISPOSED)
            {
                return;
            }
            if (WWW != null)
            {
                WWW.Dispose();
                WWW = null;
            }
            base.Dispose();
        }
        protected override bool CheckAsynLoadCompleted()
        {
            if (WWW.isDone)
            {
                string WWWLoadError = null;
                if (null == WWW.assetBundle && null == WWW.error)
                {
                    //WWW加载成功，但是assetBundle为null
                    _tryTimes--;
                    // The same WWW is checked again on the next poll; no new download starts.
                    // Example: with 5, the first four checks bring the counter to 4, 3, 2 and 1
                    // and return false, and the fifth brings it to 0 and logs.
                    if (_tryTimes > 0)
                    {
                        return false;
                    }
                    else
                    {
                        WWWLoadError = string.Format(
                            "[WWW Load Exception] WWW.IsDone={0}, WWW.assetBundle={1}, WWW.progress={2}, WWW.byts={3}, WWW.bytes.Length={4}, WWW.error={5}, file={6}",
                            WWW.isDone.ToString(),
                            WWW.assetBundle == null ? null : WWW.assetBundle.ToString(),
                            WWW.progress.ToString(),
                            WWW.bytes == null ? null : WWW.bytes.ToString(),
                            WWW.bytes == null ? 0 : WWW.bytes.Length,
                            WWW.error,
                            this.Info.assetBundleName
                            );
                    }
                }
                else if (null != WWW.error)
                {
                    WWWLoadError = string.Format("[WWW Load Exception] WWW.error={0}, file={1}", WWW.error, this.Info.assetBundleName);
                }
                if (WWWLoadError != null)
                {
                    LogManager.Instance.Error(WWWLoadError);
                }
                else
                {
                    try
                    {
                        // A throw while wrapping is logged and leaves Bundle null, so the loader
                        // still completes below.
                        Bundle = new AutoUnloadableAssetBundle(WWW, this.Info);
                    }
                    catch(Exception e)
                    {
                        LogManager.Instance.Exception(e);
                        Bundle = null;
                    }
                }

                WWW.Dispose();
                WWW = null;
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
            if (WWW != null)
            {
                //中途终止
                if (!WWW.isDone)
                {
                    LogManager.Instance.Warning("[Asset Dispose] WWW is not done from {0}", Key);
                }
                // The bundle is unloaded only if the download had finished; an unfinished WWW is
                // just disposed.
                if (WWW.isDone && null != WWW.assetBundle)
                {
                    WWW.assetBundle.Unload(false);
                }
                WWW.Dispose();
                WWW = null;
            }
            State = STATE_UNLOAD;
        }
        protected override void StartSynLoad()
        {
            LogManager.Instance.Debug("Load {0} synced.", Info.assetBundleName);
            
            byte[] content = ResourceMgr.Instance.ReadBytes(Info.assetBundleName);
            Bundle = new AutoUnloadableAssetBundle(content, Info);
        }
        protected override void StartAsynLoad()
        {
            LogManager.Instance.Debug("Load {0} asynced.", Info.assetBundleName);
            State = STATE_LOADING;
            
            if (ResourceMgr.Instance.ExistInLocalPatch("AllRes/" + Info.assetBundleName))
            {
                WWW = new WWW("file://" + ResourcePathUtil.LocalPatchPath + "/AllRes/" + Info.assetBundleName);
            }
            else
            {
                WWW = new WWW(ResourcePathUtil.StreamingAssetsPath + "/AllRes/" + Info.assetBundleName);
            }
        }
    }
}
