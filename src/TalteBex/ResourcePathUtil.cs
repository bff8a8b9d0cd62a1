/*
 * Supplies storage paths: it caches Unity's persistentDataPath and streamingAssetsPath on first
 * use and derives LocalPatchPath from the first.
 */
using UnityEngine;
using System;

namespace TalteBex
{
    public static class ResourcePathUtil
    {
        private static string _PersistentDataPath;
        private static string _StreamingAssetsPath;
        private static string _LocalPatchPath;

        /// <summary>
        /// Only adds a prefix, e.g. "ui/a.png" becomes "assets/ui/a.png".
        /// </summary>
        public static string GetAssetPath(string path)
        {
            return "assets/" + path;
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public static string GetFilePathInPackage(string path)
        {
            throw new NotSupportedException();
        }

        public static string PersistentDataPath
        {
            get
            {
                // The null check caches the value after the first read; a null from Unity would be
                // fetched again on the next read.
                if (_PersistentDataPath == null)
                    _PersistentDataPath = Application.persistentDataPath;

                return _PersistentDataPath;
            }
        }

        public static string StreamingAssetsPath
        {
            get
            {
                if (_StreamingAssetsPath == null)
                    _StreamingAssetsPath = Application.streamingAssetsPath;
                
                return _StreamingAssetsPath;
            }
        }

        public static string LocalPatchPath
        {
            get
            {
                // E.g. a persistent path of /data/app gives /data/app/LocalPatch.
                if (_LocalPatchPath == null)
                    _LocalPatchPath = PersistentDataPath + "/LocalPatch";
                
                return _LocalPatchPath;
            }
        }
    }
}
