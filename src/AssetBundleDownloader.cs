/*
 * Downloads and syncs the cached asset bundles, then exposes the manifest and node table the game
 * should load from. A caller runs one of three entry coroutines. The streaming entry only reads
 * the manifest shipped with the app. The caching and publish entries fetch the remote manifest and
 * diff it against the local cache record. They then ask the DownloadEvent listener for consent,
 * download or delete the differing bundles while reporting progress, and save the new cache
 * record. Every step writes failures into one error string, and each entry checks it after every
 * step, so the first failure stops the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// AssetBundle下载器
/// </summary>
public class AssetBundleDownloader : MonoBehaviour
{
    private AssetBundleManifest myStreamingManifest;
    private AssetBundleManifest myRemoteManifest;
    /// <summary>
    /// Assigned only at the very end of a successful entry coroutine, so it stays unset after any
    /// failure.
    /// </summary>
    private AssetBundleManifest myTargetManifest;
    public AssetBundleManifest TargetManifest { get { return myTargetManifest; } }
    /// <summary>
    /// Empty after the streaming entry. After the caching or publish entry it is the full node
    /// table that was also saved as the cache record.
    /// </summary>
    private Dictionary<string, ABMetaNode> myResultCaching;
    public Dictionary<string, ABMetaNode> ResultCaching { get { return myResultCaching; } }

    //进度更新事件 float progress 0.0 ~ 1.0
    public Action<float> ProgressEvent;

    //下载事件 int downloadCount, int downloadSize, IFeedBack feedBack
    public Action<int, int, IFeedBack> DownloadEvent;

    private void StepProgress(float progress)
    {
        if (null != ProgressEvent)
        {
            ProgressEvent(progress);
        }
    }

    private IFeedBack PromptDownload(int downloadCount, int downloadSize)
    {
        // Starts with Done false and Result true. ProcessDiff waits until a listener calls
        // FeedBack on it, which sets both.
        IFeedBack feedBack = new IFeedBack();

        if (null != DownloadEvent)
        {
            DownloadEvent(downloadCount, downloadSize, feedBack);
        }

        return feedBack;
    }

    private ABCaching myABCaching = new ABCaching();

    private void Awake()
    {
        // Loads the cache helper before any entry coroutine can call ReadCaching, SaveCacheCfg or
        // CleanCache.
        myABCaching.Init();
    }

    /// <summary>
    /// Gives five attempts per request: the counter rises on each failure, and retrying stops once
    /// it reaches this value.
    /// </summary>
    private const int MAX_TRY_TIMES = 5; //尝试下载次数，避免无限尝试
    private const int MAX_TIME_OUT = 6; //超时时长
    /// <summary>
    /// Per-bundle timeout in seconds, longer than the 6 used for the manifest request. The attempt
    /// count below works the same way as MAX_TRY_TIMES.
    /// </summary>
    private const int TIMEOUT_DL_META_NODE = 30;
    private const int TRY_TIMES_DL_META_NODE = 5;

    #region 下载入口

    /// <summary>
    /// 从内部拷贝程序中解析
    /// </summary>
    public IEnumerator StartDownload_Streaming()
    {
        ReadStreamingManifest();
        if (error)
            yield break;

        myTargetManifest = myStreamingManifest;
        // No diff is run in this mode, so the result table is left empty rather than null.
        myResultCaching = new Dictionary<string, ABMetaNode>();
    }

    /// <summary>
    /// 缓存上次下载的内容到本地
    /// </summary>
    public IEnumerator StartDownload_Caching()
    {
        yield return ReadRemoteManifest();
        if (error)
            yield break;

        //生成一份远程资源完全Diff
        Dictionary<string, ABMetaNode> diff = ABUtil.FullDiff(myRemoteManifest);
        //解析本地Cache配置
        Dictionary<string, ABMetaNode> cachingCfg = ReadCaching();
        //计算本地缓存与远程远程资源的差异, 并给出处理建议
        List<ABMetaNode> diffList = ABUtil.DiffCaching(diff, cachingCfg);
        // Downloads nodes tagged 1 or higher and deletes those tagged -1. The cache record is
        // saved only after this succeeds, so a failed or refused run leaves the previous record
        // for the next diff.
        yield return ProcessDiff(diffList);
        if (error)
            yield break;

        SaveCacheCfg(diff);
        if (error)
            yield break;

        myTargetManifest = myRemoteManifest;
        myResultCaching = diff;
    }

    /// <summary>
    /// 内部资源和外部资源协同工作
    /// </summary>
    public IEnumerator StartDownload_Publish()
    {
        ReadStreamingManifest();
        if (error)
            yield break;

        yield return ReadRemoteManifest();
        if (error)
            yield break;

        // Unlike the caching entry, the diff starts from a comparison of the shipped manifest with
        // the remote one, rather than from the full remote set.
        Dictionary<string, ABMetaNode> diff = ABUtil.DiffManifest(myStreamingManifest, myRemoteManifest);
        Dictionary<string, ABMetaNode> cachingCfg = ReadCaching();

        List<ABMetaNode> diffList = ABUtil.DiffCaching(diff, cachingCfg);
        yield return ProcessDiff(diffList);
        if (error)
            yield break;

        SaveCacheCfg(diff);
        if (error)
            yield break;

        myTargetManifest = myRemoteManifest;
        myResultCaching = diff;
    }

    #endregion

    #region 读取资源信息

    /// <summary>
    /// 读取内部资源信息
    /// </summary>
    /// <returns></returns>
    private void ReadStreamingManifest()
    {
        try
        {
            // If the file cannot be loaded, the null bundle makes the next line throw. That lands
            // in the catch, which records the error.
            AssetBundle manifestBundle = AssetBundle.LoadFromFile(ABUtil.StreamingAssetManifest);
            AssetBundleManifest manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            // Unload(false) frees the bundle but keeps alive the manifest object already loaded
            // from it.
            manifestBundle.Unload(false);
            myStreamingManifest = manifest;
        }
        catch(Exception)
        {
            ReportError("读取内部资源配置失败");
        }
    }

    /// <summary>
    /// 读取远程资源信息
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReadRemoteManifest()
    {
        int tryTimes = 0;

        while (true)
        {
            // The random query value makes each attempt a distinct URL, so no intermediate cache
            // serves a stale manifest. Leaving the using block, including through continue,
            // disposes the request before the next attempt.
            using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(ABUtil.RemoteAssetBundleManifestPath + "?v=" + UnityEngine.Random.Range(0, Int32.MaxValue).ToString()))
            {
                request.timeout = MAX_TIME_OUT;

                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    if ((++tryTimes) < MAX_TRY_TIMES)
                    {
                        Debug.Log($"第{tryTimes - 1}次下载资源配置失败, 错误原因: {request.error}, code: {request.responseCode}");
                        continue;
                    }
                    else
                    {
                        ReportError("下载资源配置失败, 网络连接正常后重试, 错误原因: " + request.error + " , code: " + request.responseCode);
                        break;
                    }
                }
                else
                {
                    try
                    {
                        // A bundle that arrives but lacks the manifest asset throws here. That is
                        // reported at once, without a retry.
                        AssetBundleManifest manifest = DownloadHandlerAssetBundle.GetContent(request).LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        myRemoteManifest = manifest;
                        Debug.Log("读取远程AB配置成功!!!");
                        break;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(new Exception("资源配置解析失败" + e.ToString()));
                        ReportError("资源配置表解析失败, 请确保网络连接正常后重试");
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 读取本地缓存的资源清单
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, ABMetaNode> ReadCaching()
    {
        return myABCaching.Read();
    }

    #endregion

    #region 处理缓存差异

    /// <summary>
    /// 处理差异
    /// </summary>
    /// <returns></returns>
    private IEnumerator ProcessDiff(List<ABMetaNode> nodes)
    {
        // An empty diff skips the prompt entirely, so DownloadEvent is not raised and no progress
        // is reported.
        int count = nodes.Count;
        if (count == 0)
        {
            Debug.Log("没有差异, 无需执行Cache变更");

            yield break;
        }

        int totalDownloadCnt = 0;
        // Only nodes tagged 1 or higher count toward the figure shown in the prompt; deletions do
        // not.
        for (int i = 0; i < count; i++)
        {
            if (nodes[i].tempTag >= 1)
            {
                totalDownloadCnt++;
            }
        }

        IFeedBack iFeedBack = PromptDownload(totalDownloadCnt, -1);
        while (!iFeedBack.Done)
        {
            yield return 0;
        }

        // A refusal records an error, which makes the entry coroutine stop before it saves the
        // cache record.
        if (!iFeedBack.Result)
        {
            ReportError("用户取消下载, 重启游戏以继续");
            yield break;
        }

        StepProgress(0.0f);

        for (int idx = 0; idx < count; idx++)
        {
            ABMetaNode node = nodes[idx];
            
            if (error) //发生错误立即中止
                yield break;

            // Progress is reported before each node. With 4 nodes the listener sees 0, 0.25, 0.5
            // and 0.75, then 1.0 after the loop.
            StepProgress(((float)idx) / count);
            
            if (node.tempTag >= 1)
            {
                yield return DownloadMetaNode(node);
            }
            else if (node.tempTag == -1)
            {
                DeleteMetaNode(node);

                // Yields one frame after each deletion. Nodes with any other tag, such as 0, are
                // passed over with no work.
                yield return 0;
            }
        }

        StepProgress(1.0f);

        yield return 0;
    }

    private IEnumerator DownloadMetaNode(ABMetaNode node)
    {
        // Using the hash as the query value gives each bundle version its own URL.
        string remotePath = ABUtil.ABFileName2RemotePath(node.name) + "?v=" + node.hash;

        int tryTimes = 0;
        while (true)
        {
            using (UnityWebRequest req = UnityWebRequest.Get(remotePath))
            {
                req.timeout = TIMEOUT_DL_META_NODE;

                yield return req.SendWebRequest();
                if (req.isNetworkError || req.isHttpError)
                {
                    if ((++tryTimes) < TRY_TIMES_DL_META_NODE)
                    {
                        continue;
                    }
                    else
                    {
                        ReportError("下载更新失败, 请确保网络连接正常后重试");
                        break;
                    }
                }
                else
                {
                    byte[] bytes = req.downloadHandler.data;
                    // A successful response with no body is treated as a failure and is not
                    // retried.
                    if(null == bytes || 0 == bytes.Length)
                    {
                        ReportError("下载更新错误, 请确保网络连接正常后重试");
                        break;
                    }

                    // A write failure is reported as a storage problem and ends the loop without a
                    // retry.
                    if(!ABUtil.SafeWrite(ABUtil.ABFileName2CachePath(node.name), bytes))
                    {
                        ReportError("下载失败, 请确保释放足够空间后重试");
                        break;
                    }
                    Debug.Log("下载成功：" + node.name);
                    break;
                }
            }
        }
    }

    private void DeleteMetaNode(ABMetaNode node)
    {
        ABUtil.SafeDelete(ABUtil.ABFileName2CachePath(node.name));
        Debug.Log("删除文件:" + node.name);
    }

    private void SaveCacheCfg(Dictionary<string, ABMetaNode> allNodes)
    {
        // Persists the whole node table, not just the changed nodes, so the next run can diff
        // against it.
        if(!myABCaching.Save(allNodes))
        {
            ReportError("保存缓冲资源配置失败");
        }
    }

    #endregion

    #region 错误处理
    private string myLastErr = "";
    public string LastErr { get { return myLastErr; } }
    /// <summary>
    /// Any non-empty message counts as an error. ReportError overwrites the previous message, so
    /// LastErr holds the latest one.
    /// </summary>
    public bool error { get { return !string.IsNullOrEmpty(myLastErr); } }

    private void ReportError(string err)
    {
        this.myLastErr = err;
    }
    #endregion

    private void OnDestroy()
    {
        ProgressEvent = null;
        DownloadEvent = null;
    }

	public void CleanCache()
	{
        myABCaching.CleanCache();
	}

    public class IFeedBack
    {
        private bool myDone = false;
        private bool myResult = true;

        public bool Done { get { return myDone; } }
        public bool Result { get { return myResult; } }

        /// <summary>
        /// A listener may call this in any later frame, because ProcessDiff polls Done once per
        /// frame.
        /// </summary>
        public void FeedBack(bool continueDownload)
        {
            myDone = true;
            myResult = continueDownload;
        }
    }
}
