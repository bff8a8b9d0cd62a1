/*
 * Loads CSV config tables from Configs/<name>.csv into dictionaries of objects, filling each
 * object's public properties by matching column titles through reflection. The name-based loaders
 * read bytes via ReadFile and CommonLayer, then pass them to the byte-array ReadStringCsv, which
 * parses the rows. ReadIntCsv converts the string keys to ints afterwards. Parse failures are
 * rethrown as a new Exception with a localized message that keeps only the inner message.
 */
using Swift;
using Swift.Lib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class CsvHelper
{
    private const string CFG_DIR = "Configs";
    private const string CFG_SUFFIX = ".csv";

    /// <summary>
    /// Every key must parse as an int; one non-numeric key throws, and the whole table load fails.
    /// </summary>
    public static Dictionary<int, T> ReadIntCsv<T>(string name) where T : class,new()
    {
        // ReadFile returns null on failure, and Encoding.GetString(null) then throws inside the
        // try below, so a missing file also surfaces as the wrapped parse exception.
        var readBytes = ReadFile(GetCfgPath(name));
        Dictionary<int, T> dic = null;
        try
        {
            var stringDic = ReadStringCsv<T>(readBytes);
            dic = new Dictionary<int, T>();
            foreach (var p in stringDic)
                dic.Add(int.Parse(p.Key), p.Value);
        }
        catch (Exception e)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("CSVHELPER_41", "解析csv配置表{0}出错，{1}"), name, e.Message));
        }

        return dic;
    }

    public static Dictionary<string, T> ReadStringCsv<T>(string name, Func<T, string> keyGenFunc = null) where T : class,new()
    {
        var readBytes = ReadFile(GetCfgPath(name));
        Dictionary<string, T> dic = null;
        try
        {
            dic = ReadStringCsv<T>(readBytes, keyGenFunc);
        }
        catch (Exception e)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("CSVHELPER_60", "解析csv配置表{0}出错，{1}"), name, e.Message));
        }

        return dic;
    }

    /// <summary>
    /// A missing key returns default(T), which is null for class types.
    /// </summary>
    public static T GetCfg<T>(int key, Dictionary<int, T> infos)
    {
        T value = default(T);
        infos.TryGetValue(key, out value);
        return value;
    }

    public static T GetCfg<T>(string key, Dictionary<string, T> infos)
    {
        T value = default(T);
        infos.TryGetValue(key, out value);
        return value;
    }

    private static string GetCfgPath(string fileName)
    {
        // For example, "Item" becomes "Configs/Item.csv".
        return string.Format("{0}/{1}{2}", CFG_DIR, fileName, CFG_SUFFIX);
    }

    private static byte[] ReadFile(string filePath)
    {
        try
        {
            byte[] readBytes = CommonLayer.ReadBytes(filePath);
            if (readBytes != null)
                return readBytes;
        }
        catch (Exception ex)
        {
            // Exceptions are logged, not rethrown; both failure paths log the error line and
            // return null.
            LogManager.Instance.Exception(ex);
        }

        LogManager.Instance.Error("Failed to read config: " + filePath);
        return null;
    }

    public static Dictionary<string, T> ReadStringCsv<T>(byte[] bytes, Func<T, string> keyGenFunc = null) where T : class, new()
    {
        var str = Encoding.UTF8.GetString(bytes);
        // An empty file gives null, not an empty dictionary.
        if (string.IsNullOrEmpty(str))
            return null;

        var dic = new Dictionary<string, T>();
        // Blank lines vanish in this split, and CRLF pairs do not create empty rows.
        var rows = str.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        string[] titles = null;
        var isTitleRow = true;
        var classType = typeof(T);
        var initFunc = classType.GetMethod("Init");
        try
        {
            for (int i = 0; i < rows.Length; i++)
            {
                var row = rows[i];
                // Rows starting with '#' are comments and are skipped, including rows before the
                // title row.
                if (string.IsNullOrEmpty(row) || row[0] == '#')
                    continue;
                // A plain split with no quoting, so a field cannot contain a comma.
                var headers = row.Split(',');

                if (isTitleRow)
                {
                    titles = headers;
                    isTitleRow = false;
                    continue;
                }

                var t = new T();
                for (int jj = 0; jj < headers.Length; jj++)
                {
                    // Titles are trimmed but values are not. A row with more fields than titles
                    // throws here on titles[jj], and columns with no matching public property are
                    // ignored.
                    var attr = classType.GetProperty(titles[jj].Trim());
                    if (null == attr)
                        continue;

                    var attrType = attr.PropertyType;
                    var header = headers[jj];

                    if (attrType == typeof(string))
                    {
                        attr.SetValue(t, header, null);
                    }
                    else if (attrType == typeof(int))
                    {
                        var def = 0;
                        // A bad int silently becomes 0, while the double, float, bool and enum
                        // branches throw instead and fail the table. Properties of other types
                        // keep their default.
                        int.TryParse(header, out def);
                        attr.SetValue(t, def, null);
                    }
                    else if (attrType == typeof(double))
                    {
                        attr.SetValue(t, double.Parse(header, CultureInfo.InvariantCulture), null);
                    }
                    else if (attrType == typeof(float))
                    {
                        attr.SetValue(t, float.Parse(header, CultureInfo.InvariantCulture), null);
                    }
                    else if (attrType == typeof(bool))
                    {
                        attr.SetValue(t, bool.Parse(header), null);
                    }
                    else if (attrType == typeof(Float))
                    {
                        attr.SetValue(t, Float.New(header), null);
                    }
                    else if (attrType.IsEnum)
                    {
                        attr.SetValue(t, Enum.Parse(attrType, header), null);
                    }
                }

                if (null != initFunc)
                {
                    var ret = initFunc.Invoke(t, null);
                    // An Init that returns false drops the row; a void Init returns null, and the
                    // row is kept.
                    if (ret != null && ret is bool && !((bool)ret))
                        continue;
                }

                // The key is the raw first field unless keyGenFunc supplies one; a duplicate key
                // makes Add throw.
                var key = headers[0];
                if (keyGenFunc != null)
                {
                    key = keyGenFunc(t);
                }

                dic.Add(key, t);
            }
        }
        catch (Exception e)
        {
            throw new Exception(LanguageMgr.Instance.GetText("CSVHELPER_216", "解析csv文件出错: ") + e.Message);
        }

        return dic;
    }
}
