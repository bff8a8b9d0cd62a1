/*
 * Downloads a URL on a ThreadPoll worker, either into memory (HttpGetBytes) or to a file
 * (HttpGetFile), while the caller polls IsDone, Progress and Error. The work starts in the
 * constructor, and the state changes on the worker thread. Progress stays at or below 0.99 until
 * success sets it to 1. Failures do not throw to the caller: they are logged, stored in Error as
 * an ExceptionShell tagged "web" or "io", and IsDone is still set. HttpGetFile resumes a partial
 * file over HTTP with a Range request and can check the result against an MD5 hash.
 */
using System.IO;
using UnityEngine.Networking;
using Swift;
using System.Net;
using System;

namespace TalteBex
{
    public class HttpGetBytes
    {
        /// <summary>
        /// Size in bytes of each chunk read from the response stream.
        /// </summary>
        private const int STEP = 10240;

        public byte [] Bytes;
        public bool IsDone{ get; private set; }
        public float Progress{ get; private set; }

        public Exception Error{ get; private set; }

        /// <summary>
        /// The timeout is in seconds and becomes the request's Timeout in milliseconds; the
        /// download is queued, so the constructor returns before it starts.
        /// </summary>
        public HttpGetBytes(string url, int timeout = 60)
        {
            ThreadPoll.Instance.DispatchService(() =>
            {
                AsyncDownloadBytes(url, timeout);
            });
        }

        /// <summary>
        /// When the length is unknown, progress is measured against 3 MiB, e.g. 1572864 bytes gives
        /// 0.5; any ratio is capped at 0.99, so only a finished download reports 1.
        /// </summary>
        private float UpdateProgress(int totalLen, int hasDone)
        {
            float ratioValue;
            if (totalLen <= 0)
                ratioValue = hasDone / (3* 1024 *1024f);
            else
                ratioValue = (float)hasDone / totalLen;

            if (ratioValue > 0.99f)
                ratioValue = 0.99f;

            return ratioValue;
        }

        //获取文件
		private void AsyncDownloadBytes(string url, int timeout)
		{
            Error = null;
            Progress = 0;
            IsDone = false;

            WebRequest wr = null;
            WebResponse ws = null;

            try
            {
                wr = WebRequest.Create(url);
                wr.Method = "GET";
                wr.Timeout = timeout * 1000;
                // Each request skips caches, uses no proxy and, for HTTP, does not follow
                // redirects.
                wr.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                wr.Proxy = null;

                if (wr is HttpWebRequest)
                    (wr as HttpWebRequest).AllowAutoRedirect = false;

                ws = wr.GetResponse();
                byte[] recvBuf;
                Stream stream = ws.GetResponseStream();
                using (System.IO.MemoryStream responseMs = new MemoryStream())
                {
                    byte[] bytes = new byte[STEP];
                    // ContentLength is -1 when the server sends no length, which sends
                    // UpdateProgress into its 3 MiB estimate.
                    int allLen = (int)ws.ContentLength;

                    int hasDone = 0;
                    int size;
                    while ((size = stream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        responseMs.Write(bytes, 0, size);
                        hasDone += size;
                        Progress = UpdateProgress(allLen, hasDone);
                    }
                    recvBuf = responseMs.ToArray();
                }
                // Bytes and Progress are assigned before IsDone, so a poller that sees IsDone with
                // a null Error can read the data.
                Bytes = recvBuf;
                this.Progress = 1;
                this.IsDone = true;
                return;
            }
            catch (Exception ex)
            {
                // On failure, Bytes keeps its previous value (null for a new instance) and Error
                // carries the cause.
                LogManager.Instance.Info(ex);
                Error = new ExceptionShell("web", ex);
                this.IsDone = true;
                return;
            }
            finally
            {
                // Cleanup runs on both paths and swallows its own errors, so it cannot replace the
                // result.
                if (ws != null)
                {
                    try
                    {
                        ws.Close();
                    }
                    catch (Exception) { }
                }

                if (wr != null && wr is HttpWebRequest)
                {
                    try
                    {
                        wr.Abort();
                    }
                    catch (Exception) { }
                }
            }
        }
    }

    public class HttpGetFile
    {
        private const int STEP = 10240;

		public bool IsDone;
        public float Progress;
        public Exception Error{ get; private set; }

        /// <summary>
        /// A null or empty md5 skips the hash check.
        /// </summary>
        public HttpGetFile(string url, string filePath, string md5 = null, int timeout = 60)
		{
            ThreadPoll.Instance.DispatchService(() =>
            {
                AsyncDownloadFile(url, filePath, timeout, md5);
            });
		}

        private float UpdateProgress(int total, int hasDone)
        {
            float ratioValue; 
            if (total <= 0)
                ratioValue = hasDone / (3* 1024 *1024f);
            else
                ratioValue = hasDone / (float)total;

            if (ratioValue > 0.99f)
                ratioValue = 0.99f;

            return ratioValue;
        }

        /// <summary>
        /// Hashes the whole file and returns uppercase hex, which is compared with md5 ignoring
        /// case.
        /// </summary>
        private string CalcMD5(string filePath)
        {
            var bytes1 = EnctryptUtil.Md5(System.IO.File.ReadAllBytes(filePath));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < bytes1.Length; i++)
            {
                sb.Append(bytes1[i].ToString("X2"));
            }
            return sb.ToString();
        }

        //下载文件
		private void AsyncDownloadFile(string url, string filePath, int timeout, string md5)
		{
            byte[] recvBuf = new byte[STEP];

            Progress = 0;
            Error = null;
            IsDone = false;

            Exception ex = _AsyncDownloadFile(url, filePath, timeout, recvBuf);
            if (ex != null)
            {
                Error = ex;
                IsDone = true;
                return;
            }

            // A mismatched hash deletes the file, so a later attempt downloads from the start, and
            // it reports Md5InvalidException inside a "web" ExceptionShell.
            if (!string.IsNullOrEmpty(md5) && !CalcMD5(filePath).Equals(md5, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    FileUtil.Delete(filePath);
                }
                catch(Exception e)
                {
                    LogManager.Instance.Exception(e);
                }

                Error = new ExceptionShell("web", new Md5InvalidException());
                IsDone = true;
                return;
            }

            Progress = 1;
            Error = null;
            IsDone = true;
        }

        /// <summary>
        /// Prepares writer and hasDoneLen for a resume. A non-HTTP request deletes any existing
        /// file and starts over. An existing file is reopened with its last byte treated as not yet
        /// received, e.g. a 1000-byte file gives hasDoneLen 999 with the writer at 999, so that
        /// byte is fetched again and overwritten.
        /// </summary>
        private Exception TryReload(bool isHttp, string filePath, ref FileStream writer, ref int hasDoneLen)
        {
            try
            {
                FileInfo finfo = new FileInfo(filePath);

                if (finfo.Exists && !isHttp)
                {
                    finfo.Delete();
                    finfo.Refresh();
                }
                
                if (finfo.Exists)
                {
                    hasDoneLen = (int)finfo.Length;
                    writer = File.OpenWrite(filePath);
                    if (hasDoneLen > 0)
                    {
                        hasDoneLen -= 1;
                        // OpenWrite starts at position 0, so seeking from Current here acts as an
                        // absolute seek.
                        writer.Seek(hasDoneLen, SeekOrigin.Current);
                    }
                }
                else
                {
                    writer = new FileStream(filePath, FileMode.Create);
                    hasDoneLen = 0;
                }
                return null;
            }
            catch(Exception ex)
            {
                LogManager.Instance.Info(ex);
                return new ExceptionShell("io", ex);
            }
        }

        /// <summary>
        /// Converts a write failure into an "io" ExceptionShell, so the read loop can stop and
        /// return it.
        /// </summary>
        private Exception WriterStream(FileStream writer, byte[] bs, int offset, int count)
        {
            try
            {
                writer.Write(bs, offset, count);
                return null;
            }
            catch(Exception ex)
            {
                LogManager.Instance.Info(ex);
                return new ExceptionShell("io", ex);
            }
        }

        /// <summary>
        /// Returns null on success or the failure as an exception, and lets nothing escape; the
        /// finally block closes the file, so a partial download stays on disk for the next resume.
        /// </summary>
        private Exception _AsyncDownloadFile(string url, string filePath, int timeout, byte[] recvBuf)
        {
            WebRequest wr = null;
            WebResponse ws = null;
            FileStream writer = null;

            try
            {

                wr = WebRequest.Create(url);
                wr.Method = "GET";

                int hasDone = 0;
                // Runs before the request is sent, because the resume point decides the Range
                // header.
                Exception outEx = TryReload(wr is HttpWebRequest, filePath, ref writer, ref hasDone);
                if (outEx != null)
                    return outEx;

                wr.Timeout = timeout * 1000;
                wr.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                wr.Proxy = null;

                if (wr is HttpWebRequest)
                {
                    (wr as HttpWebRequest).AllowAutoRedirect = false;
                    // Asks the server for the bytes from hasDone to the end; a fresh file sends no
                    // Range.
                    if (hasDone > 0)
                        (wr as HttpWebRequest).AddRange(hasDone);
                }

                ws = wr.GetResponse();
                // For a ranged request, ContentLength covers only the remaining bytes, so the
                // bytes already on disk are added, e.g. 999 + 9001 = 10000.
                int allLen = hasDone + (int)ws.ContentLength;
                Progress = UpdateProgress(allLen, hasDone);

                int size;
                Stream stream = ws.GetResponseStream();
                while ((size = stream.Read(recvBuf, 0, recvBuf.Length)) > 0)
                {
                    outEx = WriterStream(writer, recvBuf, 0, size);
                    if (outEx != null)
                        return outEx;

                    hasDone += size;
                    Progress = UpdateProgress(allLen, hasDone);
                }
                return null;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Info(ex);
                return new ExceptionShell("web", ex);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        writer.Close();
                    }
                    catch (Exception) { }
                }

                if (ws != null)
                {
                    try
                    {
                        ws.Close();
                    }
                    catch (Exception) { }
                }

                if (wr != null && wr is HttpWebRequest)
                {
                    try
                    {
                        wr.Abort();
                    }
                    catch (Exception) { }
                }
            }
        }
    }

    /// <summary>
    /// Marker type placed inside an ExceptionShell when the downloaded file's hash does not match.
    /// </summary>
    public class Md5InvalidException : Exception
    {
    }

    /// <summary>
    /// Wraps an exception with a state tag ("web" or "io" in this file); the cause is kept in the
    /// inner field, not in the base InnerException.
    /// </summary>
    public class ExceptionShell : Exception
    {
        public string state;
        public Exception inner;

        public ExceptionShell(Exception org)
        {
            state = null;
            inner = org;
        }

        public ExceptionShell(string state, Exception org)
        {
            this.state = state;
            this.inner = org;
        }
    }
}
