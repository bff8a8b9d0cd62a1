/*
 * Localized text lookup: GetText resolves a key through the config's language table,
 * InitLanguageDic loads the table file for the current language, and InitText rewrites string
 * properties marked with a leading "$$".
 */
using System;
using System.Collections.Generic;
using Game;
using System.Reflection;

public class LanguageMgr
{
    public static LanguageMgr Instance = new LanguageMgr();

    public string GetText(string key, string oldText = "")
    {
        // Newlines, carriage returns and spaces around the key are trimmed; a missing key returns
        // oldText, empty by default.
        key = key.Trim('\n', '\r', ' ');
        var languageInfo = Game.Config.ConfigMgr.Instance.GetLanguageInfo(key);
        if (languageInfo == null)
            return oldText;
        // Literal backslash-n sequences become real newlines and every '|' becomes a comma.
        return languageInfo.content.Replace("\\n", "\n").Replace("|", ",");
    }

    
    /// <summary>
    /// 读取多语言文件
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, Game.Config.LanguageInfo> InitLanguageDic()
    {
        // Any language value other than the three listed loads the default file.
        switch (GlobalConst.myLanguage)
        {
            case LanguageType.English:
                return CsvHelper.ReadStringCsv<Game.Config.LanguageInfo>("SCShare/language_English");
            case LanguageType.Chinese_Simple:
                return CsvHelper.ReadStringCsv<Game.Config.LanguageInfo>("SCShare/language_Simplified");
            case LanguageType.Chinese_Tradition:
                return CsvHelper.ReadStringCsv<Game.Config.LanguageInfo>("SCShare/language_Traditional");
            default:
                return CsvHelper.ReadStringCsv<Game.Config.LanguageInfo>("SCShare/language_Wuxia");
        }
    }

    //从多语言crc表里获取文本
    public Dictionary<int, T> InitText<T>(Dictionary<int, T> dic) where T : class, new()
    {
        Type t = typeof(T);
        Dictionary<int, T> ret = new Dictionary<int, T>();
        foreach (var item in dic)
        {
            var newItem = new T();
            // newItem becomes the same object as item.Value, so SetValue below changes the objects
            // held in dic as well.
            newItem = item.Value;
            foreach (PropertyInfo prop in t.GetProperties())
            {
                if (null == prop)
                    continue;
                if (!(prop.PropertyType == typeof(string)))
                    continue;
                string val = (string)prop.GetValue(newItem);
                // Only strings longer than two characters starting with "$$" are replaced: "$$KEY"
                // looks up KEY and falls back to KEY itself.
                if (!string.IsNullOrEmpty(val) && val.Length > 2 && val[0] == '$' && val[1] == '$')
                {
                    val = val.Remove(0, 2);
                    val = GetText(val, val);
                    prop.SetValue(newItem, val);
                }
            }
            ret.Add(item.Key, newItem);
        }
        return ret;
    }
}
