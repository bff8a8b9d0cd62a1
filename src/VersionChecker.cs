/*
 * Compares the version string packed with the app against the one on the server. StartCheck reads
 * the local version config from a bundle in streaming assets, then downloads the remote bundle
 * with retries. It parses the JSON in each into VersionCfg and compares the two strings. Result
 * becomes true only when both load and match; a mismatch calls onVerUpdate instead, and every
 * failure goes to the onError callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class VersionCfg
{
    /// <summary>
    /// Filled by JsonUtility from a field named version in the JSON.
    /// </summary>
    public string version;
}

/// <summary>
/// 版本信息检查器，加载时将内部版本读取比对，若不同提醒玩家重新下载整个游戏
/// </summary>
public class VersionChecker : MonoBehaviour
{
    private VersionCfg packageVerCfg;
    private VersionCfg remoteVerCfg;

    public bool Result
    {
        get;
        private set;
    }

    private Action<string> onError;

    private const int MAX_TRY_TIMES = 5; //尝试下载次数，避免无限尝试
    private const int MAX_TIME_OUT = 6; //超时时长

    public IEnumerator StartCheck(Action<string> onError, Action onVerUpdate)
    {
        // Resets state so a repeated check starts from scratch, with Result false until this run
        // finds a match.
        Result = false;
        packageVerCfg = null;
        remoteVerCfg = null;
        this.onError = onError;

        ReadStreamingVerCfg();
        if (null == packageVerCfg)
        {
            ReportError(LanguageMgr.Instance.GetText("VERSIONCHECKER_35", "读取内部版本文件失败"));
            yield break;
        }
        else
        {
            yield return StartCoroutine(ReadRemoteVerCfg());
            if (null == remoteVerCfg)
            {
                ReportError(LanguageMgr.Instance.GetText("VERSIONCHECKER_43", "读取远程版本文件失败"));
                yield break;
            }
            else
            {
                // An exact, case-sensitive string comparison, so "1.0" and "1.0.0" count as
                // different versions and trigger onVerUpdate.
                if (!packageVerCfg.version.Equals(remoteVerCfg.version))
                {
                    if (null != onVerUpdate)
                    {
                        onVerUpdate();
                    }

                    yield break;
                }
                else
                {
                    Result = true;
                    yield return 0;
                }
            }
        }
    }

    /// <summary>
    /// 读取内部版本存档资源
    /// </summary>
    /// <returns></returns>
    private void ReadStreamingVerCfg()
    {
        try
        {
            AssetBundle assetBundle = AssetBundle.LoadFromFile(ABUtil.StreamingVersionCfgPath);
            // The version text lives in a TextAsset inside the bundle, named by
            // ClientUtil.ClientCfg.
            TextAsset textAsset = assetBundle.LoadAsset<TextAsset>(ClientUtil.ClientCfg);
            assetBundle.Unload(false);

            // Decodes the bytes as UTF-8 and parses them as JSON. A missing asset or a bad bundle
            // throws and is caught below.
            string jsonData = System.Text.UTF8Encoding.UTF8.GetString(textAsset.bytes);
            packageVerCfg = JsonUtility.FromJson<VersionCfg>(jsonData);
        }
        catch (Exception)
        {
            ReportError(LanguageMgr.Instance.GetText("VERSIONCHECKER_73", "读取内部版本文件失败"));
        }
    }

    /// <summary>
    /// 读取远程版本存档资源
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReadRemoteVerCfg()
    {
        int tryTimes = 0;

        while (true)
        {
            // A random query value keeps each attempt's URL unique, so cached copies are bypassed.
            // The request is disposed at the end of every attempt.
            using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(ABUtil.RemoteVersionCfgPath + "?v=" + UnityEngine.Random.Range(0, Int32.MaxValue).ToString()))
            {
                request.timeout = MAX_TIME_OUT;

                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    // Allows up to five attempts of six seconds each. Only network and HTTP errors
                    // are retried; a parse failure ends the loop at once.
                    if ((++tryTimes) < MAX_TRY_TIMES)
                    {
                        Debug.Log(string.Format(LanguageMgr.Instance.GetText("VERSIONCHECKER_97", "第{0}次下载版本文件失败, 错误原因: {1}, code: {2}"), tryTimes - 1, request.error, request.responseCode));
                        continue;
                    }
                    else
                    {
                        ReportError(LanguageMgr.Instance.GetText("VERSIONCHECKER_101", "下载版本文件失败, 网络连接正常后重试, 错误原因: ") + request.error + " , code: " + request.responseCode);
                        break;
                    }
                }
                else
                {
                    try
                    {
                        TextAsset textAsset = DownloadHandlerAssetBundle.GetContent(request).LoadAsset<TextAsset>(ClientUtil.ClientCfg);

                        string jsonData = System.Text.UTF8Encoding.UTF8.GetString(textAsset.bytes);
                        remoteVerCfg = JsonUtility.FromJson<VersionCfg>(jsonData);

                        Debug.Log(LanguageMgr.Instance.GetText("VERSIONCHECKER_112", "读取远程版本文件成功!!!"));
                        break;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(new Exception(LanguageMgr.Instance.GetText("VERSIONCHECKER_116", "版本文件解析失败") + e.ToString()));
                        ReportError(LanguageMgr.Instance.GetText("VERSIONCHECKER_117", "版本文件解析失败, 请确保网络连接正常后重试"));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Errors are only forwarded to the callback, not stored, so callers learn of a failure through
    /// onError or a false Result.
    /// </summary>
    private void ReportError(string err)
    {
        if (null != onError)
        {
            onError(err);
        }
    }
}
