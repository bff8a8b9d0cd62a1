/*
 * Keeps a local copy of each notice as a small JSON file named after its id under the app's
 * persistent data directory. WriteNotice skips id 0 and any id whose file already exists, then
 * writes the file under a lock through a shared static writer that is opened, written and closed
 * within one call. ReadNoticeByLocal loads a file back into a Dbase under the same lock.
 * DeleteNotice removes one file and DeleteAllNotice removes the whole directory.
 */
using Swift.Lib;
using System;
using System.IO;
using UnityEngine;

namespace Swift.Data.Log
{
    public class NoticeHelper
    {
        /// <summary>
        /// 日志文件目录
        /// </summary>
        public static string LogFileDir = Application.persistentDataPath + "/ProjectGNotice";
        /// <summary>
        /// 日志文件名
        /// </summary>
        public static string LogFileName = "";
        /// <summary>
        /// 日志文件写入对象
        /// </summary>
        public static StreamWriter LogFileWriter = null;

        /// <summary>
        /// Serialises writing with reading, since the writer and file name are shared static
        /// fields.
        /// </summary>
        private static System.Object Lock_Obj = new System.Object();

        /// <summary>
        /// 记录一条公告
        /// </summary>
        public static void WriteNotice(Dbase db)
        {
            int id = db.QueryInt("id");
            if(id == 0)
            {
                return;
            }

            // An existing file is never rewritten here, so a notice with the same id keeps its
            // first saved content until its file is deleted.
            if (HaveWritten(id))
            {
                return;
            }

            LogToFile_Lock(db);
        }

        public static Dbase ReadNoticeByLocal(int id)
        {
            lock (Lock_Obj)
            {
                var tDbase = new Dbase();
                var strFileName = string.Format("{0}/{1}.txt", LogFileDir, id);

                // Returns null when the file is missing, but an empty Dbase when the file exists
                // and reading it fails.
                if (!File.Exists(strFileName))
                {
                    return null;
                }

                var tJsonString = ReadFileString(strFileName);

                if (tJsonString != null)
                {
                    tDbase.ImportJson(tJsonString);
                }

                return tDbase;
            }
        }

        public static void DeleteNotice(int id)
        {
            var strFileName = $"{LogFileDir}/{id}.txt";

            if (!File.Exists(strFileName))
            {
                return;
            }

            File.Delete(strFileName);
        }

        /// <summary>
        /// 此公告信息是否已长久记录
        /// </summary>
        public static bool HaveWritten(int id)
        {
            // The file's existence alone counts as written, whatever its content.
            return File.Exists(GetNoticePath(id));
        }

        /// <summary>
        /// 记录一帧日志（线程锁版） 
        /// </summary>
        private static void LogToFile_Lock(Dbase db)
        {
            lock (Lock_Obj)
            {
                LogToFile(db);
            }
        }

        private static string GetNoticePath(int id)
        {
            // Overwrites the shared LogFileName as a side effect; for id 42 the result is
            // LogFileDir + "/42.txt".
            LogFileName = id.ToString();
            LogFileName = string.Format("/{0}.txt", LogFileName);

            return LogFileDir + LogFileName;
        }

        /// <summary>
        /// 记录一帧日志
        /// </summary>
        private static void LogToFile(Dbase db)
        {
            if (LogFileWriter == null)
            {
                string tPath = GetNoticePath(db.QueryInt("id"));

                try
                {
                    if (!Directory.Exists(LogFileDir))
                    {
                        Directory.CreateDirectory(LogFileDir);
                    }

                    // Deleting first means AppendText starts from an empty file, so the file holds
                    // a single object.
                    if (File.Exists(tPath))
                    {
                        File.Delete(tPath);
                    }

                    LogFileWriter = File.AppendText(tPath);
                    LogFileWriter.AutoFlush = true;
                }
                catch (Exception ex)
                {
                    LogFileWriter = null;
                    Debug.Log("NoticeToCache() " + ex.Message + ex.StackTrace);
                    return;
                }
            }

            if (LogFileWriter != null)
            {
                // Write errors are swallowed; the writer is still closed after this block.
                try
                {
                    // Values are written in quotes with JSON escaping; only id is written as a
                    // number.
                    LogFileWriter.WriteLine("{");

                    LogFileWriter.WriteLine($"\"id\" : {db.QueryInt("id")},");      
                    LogFileWriter.WriteLine($"\"title\" : \"{EscapeJson(db.QueryString("title"))}\",");
                    LogFileWriter.WriteLine($"\"content\" : \"{EscapeJson(db.QueryString("content"))}\",");
                    LogFileWriter.WriteLine($"\"reward_type\" : \"{EscapeJson(db.QueryString("reward_type"))}\",");
                    LogFileWriter.WriteLine($"\"reward_result_id\" : \"{EscapeJson(db.QueryString("reward_result_id"))}\",");
                    LogFileWriter.WriteLine($"\"reward_count\" : \"{EscapeJson(db.QueryString("reward_count"))}\"");
                    LogFileWriter.WriteLine("}");
                }
                catch (Exception)
                {

                }
            }

            // Closing and clearing the writer at the end of every call makes the next call open a
            // new writer at that notice's own path.
            LogFileWriter.Close();
            LogFileWriter = null;
        }

        private static string EscapeJson(string s)
        {
            if (s == null)
            {
                return "";
            }

            var sb = new System.Text.StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        private static string ReadFileString(string path)
        {
            try
            {
                // Any read error returns null, which ReadNoticeByLocal treats as an empty record.
                return System.IO.File.ReadAllText(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 删除全部公告记录
        /// </summary>
        public static void DeleteAllNotice()
        {
            try
            {
                // The recursive delete also removes subfolders; failures such as a missing
                // directory are logged instead of thrown.
                System.IO.Directory.Delete(LogFileDir,true);

                LogHelper.Log(LogFileDir);
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.Message);
            }
        }
    }
}
