/*
 * Loads binary-serialized config tables from files at "Configs/<name>.txt". ReadFile gets the
 * bytes, logging and returning null on failure, and SerializeUtil.BinaryDeserialize turns them
 * into dictionaries, arrays or single objects. StringConfig and IntConfig remember a file name and
 * load either in their constructor or on the first Data access, then cache the dictionary.
 * RangeConfig adds a lookup that returns the entry for the largest key not above the one asked
 * for. The GetCfg overloads look up a key in a holder's Data and return default(T) when either the
 * table or the key is missing. The New* factories set the deferred flag, and the overloads that
 * lack it defer loading.
 */
using Swift;
using System;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;
/// <summary>
/// Json config file utility class.
/// 从目录'Configs'读取json配置文件
/// </summary>
public static class JsonHelper
{
    private const string CFG_DIR    = "Configs";
    private const string CFG_SUFFIX = ".txt";

    // 获取CFG文件
    public static Dictionary<int,T> ReadIntConfig<T>(string fileName, bool idBridge = false)
    {
        // The file stores string keys. They are turned into ints below.
        var o = SerializeUtil.BinaryDeserialize<Dictionary<string,T>>(ReadFile(GetCfgPath(fileName)));
        if (null == o)
            return null;
        // Presized to the source count, since each string key becomes exactly one int key.
        var dic = new Dictionary<int,T>(o.Count);
        if (idBridge)
        {
            // Looks up a public instance property named "idBridge" on T. If T has none, only the
            // keys are converted.
            PropertyInfo idKeeper = typeof(T).GetProperty("idBridge");
            foreach (var item in o)
            {
                // int.Parse throws on a key that is not numeric. Add throws when two strings give
                // the same int, such as "1" and "01".
                dic.Add(int.Parse(item.Key), item.Value);
                if (null != idKeeper)
                {
                    // Stores the original string key, not the int, so the property must accept a
                    // string.
                    idKeeper.SetValue(item.Value, item.Key, null);
                }
            }
        }
        else
        {
            foreach (var item in o)
            {
                dic.Add(int.Parse(item.Key),item.Value);
            }
        }
        return dic;
    }

    public static Dictionary<string,T> ReadConfig<T>(string fileName)
    {
        // Keys stay as strings, and nothing is converted.
        return SerializeUtil.BinaryDeserialize<Dictionary<string,T>>(ReadFile(GetCfgPath(fileName)));
    }

    // 读取不反序列化为字信的Cfg
    public static T[] ReadArrayConfig<T>(string fileName)
    {
        // Reads the whole file as one array.
        return SerializeUtil.BinaryDeserialize<T[]>(ReadFile(GetCfgPath(fileName)));
    }

    // 读取只有单行 Cfg
    public static T ReadSingleConfig<T>(string fileName)
    { 
        // Reads the whole file as one T.
        return SerializeUtil.BinaryDeserialize<T>(ReadFile(GetCfgPath(fileName)));
    }

    /// <summary>
    /// 获取cfg值Db方法
    /// </summary>
    /// <param name="key">可以为string或为int的Id值</param>
    /// <param name="config">配置集IntConfig/StringConfig</param>
    public static T GetCfg<T>(int key, IntConfig<T> config)
    {
        // Reading Data may start a deferred load here.
        Dictionary<int,T> d = config.Data;
        if (null == d)
            return default(T);
        T db;
        if (d.TryGetValue(key, out db))
            return db;
        return default(T);
    }

    public static T GetCfg<T>(string key, StringConfig<T> config)
    {
        // Returns before touching Data, so a null or empty key never starts a load.
        if (string.IsNullOrEmpty(key))
            return default(T);
        Dictionary<string,T> d = config.Data;
        if (null == d)
            return default(T);
        T db = default(T);
        if (d.TryGetValue(key, out db))
            return db;
        return default(T);
    }

    static byte[] ReadFile(string filePath)
    {
        try
        {
            byte[] buffer = CommonLayer.ReadBytes(filePath);
            if (null != buffer)
                return buffer;
        }
        catch (Exception ex)
        {
            // After an exception the code falls through to the error below, so one failure writes
            // two log entries.
            LogManager.Instance.Exception(ex);
        }
        // Reached both when the buffer is null and after an exception.
        LogManager.Instance.Error("Failed to read config: " + filePath);
        return null;
    }

    static string GetCfgPath(string fileName)
    {
        // For example, "SCShare/GlobalConst" becomes "Configs/SCShare/GlobalConst.txt".
        return $"{CFG_DIR}/{fileName}{CFG_SUFFIX}";
    }

    public class StringConfig<T>
    {
        private string fileName;
        private Dictionary<string,T> data = null;
        public Dictionary<string,T> Data
        {
            get
            {
                // A load that returns null leaves data null, so the next access tries the read
                // again.
                if (null == data)
                    data = ReadConfig<T>(fileName);
                return data;
            }
        }

        public StringConfig(string fileName, bool deferredLoading)
        {
            this.fileName = fileName;
            // When loading is deferred, the constructor only stores the name.
            if (deferredLoading)
                return;
            data = ReadConfig<T>(fileName);
        }
    }

    public class IntConfig<T>
    {
        private string fileName;
        /// <summary>
        /// Given to ReadIntConfig on every load, including the lazy load in Data.
        /// </summary>
        private bool idBridge = false;
        private Dictionary<int,T> data = null;
        public Dictionary<int,T> Data
        {
            get
            {
                if (null == data)
                    data = ReadIntConfig<T>(fileName, idBridge);
                return data;
            }
        }

        public IntConfig(string fileName, bool deferredLoading, bool idBridge)
        {
            this.fileName = fileName;
            this.idBridge = idBridge;
            if (deferredLoading)
                return;
            data = ReadIntConfig<T>(fileName, idBridge);
        }
    }

    public class RangeConfig<T> : IntConfig<T>
    {
        public RangeConfig(string fileName, bool deferredLoading, bool idBridge)
        :base(fileName, deferredLoading, idBridge)
        {
            
        }

        public T GetValue(int key)
        {
            // Keys are copied and sorted on every call, because the dictionary keeps no key order.
            List<int> keys = new List<int>(Data.Keys);
            keys.Sort();
            T value = default(T);
            int i = 0;
            // With keys 10, 20 and 30: key 5 gives default; 25 stops at 30 and returns Data[20];
            // 20 matches exactly.
            for (; i < keys.Count; i++)
            {
                if (key < keys[i])
                {
                    if(0 == i)
                    {
                        value = default(T);
                        break;
                    }
                    value = Data[keys[i-1]];
                    break;
                }
                else if (key == keys[i])
                {
                    value = Data[keys[i]];
                    break;
                }
            }
            // The loop ran out without breaking, so the key is above every key. Key 40 returns
            // Data[30]. An empty table makes this index -1, which throws.
            if (i == keys.Count)
            {
                value = Data[keys[i - 1]];
            }

            return value;
        }
    }

    public static StringConfig<T> NewStringConfig<T>(string fileName,bool deferredLoading){
        return new StringConfig<T>(fileName,deferredLoading);
    }
    public static StringConfig<T> NewStringConfig<T>(string fileName){
        // Defers loading, so the file is read on the first Data access.
        return NewStringConfig<T>(fileName,true);
    }
    public static IntConfig<T> NewIntConfig<T>(string fileName,bool deferredLoading,bool idBridge = false){
        return new IntConfig<T>(fileName,deferredLoading,idBridge);
    }
    public static IntConfig<T> NewIntConfig<T>(string fileName){
        // Defers loading and leaves idBridge off.
        return new IntConfig<T>(fileName, true, false);
    }

    public static RangeConfig<T> NewRangeConfig<T>(string fileName, bool deferredLoading)
    {
        return new RangeConfig<T>(fileName, deferredLoading, false);
    }
    public static RangeConfig<T> NewRangeConfig<T>(string fileName)
    {
        // Defers loading, and RangeConfig never sets idBridge.
        return new RangeConfig<T>(fileName, true, false);
    }
}
