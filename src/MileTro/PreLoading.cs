/*
 * Collects resource keys, starts one async LoadRequest per key through ResourceMgr, and tracks
 * them as a group. Add queues keys and optional dependency lists; Load runs once, turns the queued
 * keys into requests stored by key, and calls back when the last completion arrives and every
 * stored request reports IsDone. The progress methods average or list the per-request Progress
 * values, and the static IsInPreloading flag is raised by Load and lowered when IsDone sees
 * completion. Dispose and Remove dispose the stored requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Swift;

using UnityEngine;
using Object = UnityEngine.Object;

namespace MileTro
{
    public class PreLoading
    {
        /// <summary>
        /// Shared by all instances: set by any Load that has keys, cleared by the IsDone getter of
        /// whichever instance sees all its requests done.
        /// </summary>
        public static bool IsInPreloading = false;
        private List<string> preKeySet;
        private Dictionary<string, LoadRequest> key2Req;
        private Dictionary<string, string[]> key2Dep;
        private bool isStarted;
        public PreLoading()
        {
            preKeySet = new System.Collections.Generic.List<string>();
            key2Req = new Dictionary<string, LoadRequest>();
            key2Dep = new Dictionary<string, string[]>();
            isStarted = false;
        }

        public void Dispose()
        {
            foreach (var kv in key2Req)
            {
                kv.Value.Dispose();
            }
            key2Req.Clear();
            key2Dep.Clear();
        }
        public Dictionary<string, LoadRequest> GetLoadRequests()
        {
            return key2Req;
        }

        public LoadRequest GetLoadRequest(string key)
        {
            LoadRequest req = null;
            key2Req.TryGetValue(key, out req);
            return req;
        }
        public void Add(string key, string[] deps = null)
        {
            // Duplicate keys are queued once; a later dependency list for the same key replaces
            // the earlier one.
            if (!preKeySet.Contains(key))
            {
                preKeySet.Add(key);
            }
            if (key2Dep != null && deps != null)
            {
                key2Dep[key] = deps;
            }
        }

        public void Remove(string key)
        {
            if (key2Req == null)
            {
                return;
            }
            LoadRequest req = null;
            if (key2Req.TryGetValue(key, out req))
            {
                // Only a key whose request exists is disposed; a key still queued before Load
                // stays queued.
                req.Dispose();
                key2Req.Remove(key);
            }
            if (key2Dep != null)
            {
                key2Dep.Remove(key);
            }
        }

        public IEnumerator LoadSync(Action<float> reportProgress)
        {
            bool isFinished = false;
            // The flag is set by Load's completion callback; the coroutine yields once per frame
            // until then.
            Load(() => isFinished = true);

            float start = UnityEngine.Time.realtimeSinceStartup;

            while (!isFinished)
            {
                float now = UnityEngine.Time.realtimeSinceStartup;
                // This threshold is in seconds, so reportProgress fires every 0.5 seconds of
                // loading. Completion itself gives no report here.
                if (now - start > 0.5f)  //每0.5秒报告一次进度
                {
                    if (reportProgress != null)
                    {
                        reportProgress(GetGlobalProgress());
                    }
                    start = now;
                }
                yield return null;
            }
        }



        public void Load(Action callback, Action<float> reportProgress = null)
        {
            // Load runs only once per instance; later calls, even with a new callback, return
            // without doing anything.
            if (isStarted)
            {
                return;
            }
            isStarted = true;
            // With no keys the callback runs at once and IsInPreloading is left unchanged.
            if (preKeySet.Count == 0)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            IsInPreloading = true;
            int total = preKeySet.Count;
            int deal = 0;
            for (int i = 0; i < preKeySet.Count; ++i)
            {
                // key is declared inside the loop, so each lambda captures its own key.
                string key = preKeySet[i];

                ResourceMgr.Instance.CreateRequestAsyn(
                    key,
                    //创建完checknum，但是继续异步加载的回调
                    (req) =>
                    {

                        string[] deps;
                        // Dependencies queued by Add are copied onto the request as it is stored.
                        if (key2Dep.TryGetValue(req.Key, out deps))
                        {
                            req.Deps = deps;
                        }
                        key2Req.Add(key, req);
                    },
                    //加载完后回调
                    obj =>
                    {
                        // Each completion counts one key, and progress is reported until the last.
                        // Example: with 3 keys, the first two completions report progress and the
                        // third checks IsDone.
                        deal++;
                        if (deal < total)
                        {
                            if (reportProgress != null)
                            {
                                reportProgress(GetGlobalProgress());
                            }
                        }
                        else
                        {
                            // If some request is still not done when the count reaches total,
                            // neither the callback nor the final report runs here.
                            if (IsDone)
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                                if (reportProgress != null)
                                {
                                    reportProgress(GetGlobalProgress());
                                }
                            }
                        }
                    },
                    null,
                    false
                );
            }
            // The queue is emptied after the requests are issued, so keys added later are not
            // loaded by this instance.
            preKeySet.Clear();
        }
        public float GetGlobalProgress()
        {
            if (!isStarted)
            {
                return 0f;
            }
            // Once started, an empty map counts as fully loaded.
            if (key2Req.Count == 0)
            {
                return 1f;
            }
            float progress = 0f;
            foreach (var kv in key2Req)
            {
                progress += kv.Value.Progress;
            }
            // Example: progresses 1, 0.5 and 0 give (1 + 0.5 + 0) / 3 = 0.5.
            return progress / key2Req.Count;
        }

        public float GetSingleProgress(string key)
        {
            if (!isStarted)
            {
                return 0f;
            }
            LoadRequest req;
            if (!key2Req.TryGetValue(key, out req))
            {
                // Throws for an unknown key once started; before Load it returns 0 for any key.
                throw new System.Exception(string.Format("不存在资源进度{0}", key));
            }
            return req.Progress;
        }

        public Dictionary<string, float> GetLoadingProgress()
        {
            if (!isStarted)
            {
                return null;
            }
            Dictionary<string, float> lst = new Dictionary<string, float>();
            foreach (var kv in key2Req)
            {
                LoadRequest info = kv.Value;
                float p = info.Progress;
                // Requests within Mathf.Epsilon of 0 are left out as well, so the map holds only
                // those partway through.
                if (Mathf.Abs(p - 0f) < Mathf.Epsilon
                || Mathf.Abs(p - 1f) < Mathf.Epsilon)
                {
                    //已结束的不计入
                    continue;
                }
                lst.Add(info.Key, p);
            }
            return lst;
        }

        public bool IsDone
        {
            get
            {
                if (!isStarted)
                {
                    return false;
                }
                if (key2Req.Count == 0)
                {
                    IsInPreloading = false;
                    return true;
                }
                foreach (var kv in key2Req)
                {
                    if (!kv.Value.IsDone)
                    {
                        return false;
                    }
                }
                IsInPreloading = false;
                return true;
            }
        }
    }
}
