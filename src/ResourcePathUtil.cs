/*
 * Lazily cached Unity paths plus Android-style package helpers: GetAssetPath always prefixes
 * assets/ and GetFilePathInPackage always throws, as GFile does on Android.
 */
using System;
using UnityEngine;

public static class ResourcePathUtil
{
    private static string _PersistentDataPath = null;
    private static string _StreamingAssetsPath = null;
    private static string _LocalPatchPath = null;

    public static string GetAssetPath(string path)
    {
        return "assets/" + path;
    }

    public static string GetFilePathInPackage(string path)
    {
        throw new NotSupportedException();
    }

    public static string PersistentDataPath
    {
        get
        {
            // Null means not yet read; the first access stores the value for later calls.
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
            if (_LocalPatchPath == null)
            {
                // Same layout as ClientUtil.LocalPatchPath, built from the cached persistent path.
                _LocalPatchPath = PersistentDataPath + "/LocalPatch";
            }
            return _LocalPatchPath;
        }
    }

}
