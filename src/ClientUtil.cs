/*
 * Fixed names and platform paths shared by the loading code. The Application paths are read once,
 * when the class is first used, and are kept from then on.
 */
using UnityEngine;

public static class ClientUtil
{
    public static readonly string ABRootName;

    public static readonly string ClientCfg;

    public static readonly string CacheCfgFile;

    public static string TemporaryCachePath { get; private set; } = UnityEngine.Application.temporaryCachePath;
    public static string DataPath { get; private set; } = UnityEngine.Application.dataPath;
    public static string PersistentDataPath { get; private set; } = UnityEngine.Application.persistentDataPath;
    public static string StreamingAssetsPath { get; private set; } = UnityEngine.Application.streamingAssetsPath;

    static ClientUtil ()
    {
        ABRootName = "abs";
        ClientCfg = "clientcfg";
        CacheCfgFile = "cache.json";
    }

    public static string LocalPatchPath
    {
        get
        {
            // Root that GFile searches before the package and under which ABUtil keeps the bundle
            // cache.
            return PersistentDataPath + "/LocalPatch";
        }
    }
}
