/*
 * File helpers for clearing a read-only flag, deleting a file with a rename fallback, and
 * replacing a file's contents through a temporary file.
 */
using System.IO;
using UnityEngine;
using System;
using Swift;

namespace TalteBex
{
    public static class FileUtil
    {
        public static void RemoveReadonly(string path)
        {
            FileSystemInfo fileInfo = null;

            if (!File.Exists(path))
                return;

            fileInfo = new FileInfo(path);

            try
            {
                // Setting Normal clears every attribute, not only ReadOnly; failures are logged,
                // not thrown.
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    LogManager.Instance.Error("file is readonly", "path:" + path);
                    fileInfo.Attributes = FileAttributes.Normal;
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("check file is readonly", "path:" + path);
                LogManager.Instance.Exception(ex);
            }
        }

        public static void Delete(string path)
        {
            if (!File.Exists(path))
                return;

            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
            }

            // If the first delete failed, the file is made writable, renamed to a random name and
            // deleted; these steps are not guarded, so their errors reach the caller.
            if(!File.Exists(path))
                return;

            RemoveReadonly(path);

            string pathnew = path + "_" + RandomUtil.Instance.Random(int.MaxValue);
            File.Move(path, pathnew);
            File.Delete(pathnew);
        }


        /// <summary>
        /// Writes the new bytes to path.tmp first, so the old file is replaced only after the write
        /// succeeds; an existing .tmp is overwritten.
        /// </summary>
        public static void Write(string path, byte[] bs)
        {
            string tmpPath = path + ".tmp";
            File.WriteAllBytes(tmpPath, bs);

            if (File.Exists(path))
            {
                Delete(path);
            }

            File.Move(tmpPath, path);
        }
    }
}
