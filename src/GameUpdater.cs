/*
 * Runs the hot update once. StartUpdate stores the success and failure callbacks and adds an
 * AssetBundleDownloader to the same object. It then wires the progress and consent listeners to it
 * and starts a coroutine that picks the downloader entry by load strategy. When that entry
 * finishes, the downloader's error state decides which callback fires.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 游戏热更管理器
/// </summary>
public class GameUpdater : MonoBehaviour
{
    /// <summary>
    /// 加载策略
    /// </summary>
	public enum LoadStrategy
	{
		DEVELOP,                    //开发
		PUBLISH,                    //发布
		DEBUG_STREAMING,            //进入Streaming目录寻找
		DEBUG_CACHING,              //进入persistent目录寻找
	}
	public LoadStrategy myLoadStrategy = LoadStrategy.PUBLISH;

	private System.Action myUpdateSucEvent;
	private System.Action<string> myUpdateFailedEvent;

	public void StartUpdate(System.Action sucEvent, System.Action<string> failedEvent, 
		System.Action<float> progressEvent, System.Action<int, int, AssetBundleDownloader.IFeedBack> downloadEvent, 
		LoadStrategy overridePhoneLoadStrategy = LoadStrategy.PUBLISH, 
		bool overridePhoneHotFix = true)
	{
		myUpdateSucEvent = sucEvent;
		myUpdateFailedEvent = failedEvent;

		// The parameter always replaces the value set on the component, so the inspector value has
		// no effect once StartUpdate is called.
		myLoadStrategy = overridePhoneLoadStrategy;

		myDownloader = gameObject.AddComponent<AssetBundleDownloader>();
		myDownloader.ProgressEvent += progressEvent;
		myDownloader.DownloadEvent += downloadEvent;
		StartCoroutine(OnUpdateGame());
	}
    private AssetBundleDownloader myDownloader;

    private IEnumerator OnUpdateGame()
    {
        switch (myLoadStrategy)
        {
            case LoadStrategy.DEBUG_STREAMING:
                yield return StartCoroutine(myDownloader.StartDownload_Streaming());
                break;
            case LoadStrategy.DEBUG_CACHING:
                yield return StartCoroutine(myDownloader.StartDownload_Caching());
                break;
            case LoadStrategy.PUBLISH:
                yield return StartCoroutine(myDownloader.StartDownload_Publish());
                break;
            // DEVELOP falls through here and downloads nothing. It then reaches the success
            // callback, because no error was recorded.
            default:
                break;
        }

        if (myDownloader.error)
        {
            if (null != myUpdateFailedEvent)
            {
                // The failure callback receives the downloader's last error message.
                myUpdateFailedEvent(myDownloader.LastErr);
            }

            yield break;
        }
        else
        {
            Debug.Log(LanguageMgr.Instance.GetText("GAMEUPDATER_75", "更新完成!!!"));

            if (null != myUpdateSucEvent)
            {
                myUpdateSucEvent();
            }
        }
    }

    private void OnDestroy()
    {
        myUpdateSucEvent = null;
        myUpdateFailedEvent = null;
    }
}
