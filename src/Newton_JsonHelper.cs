/*
 * Parses text into a JObject; on any failure, including a top-level array, it logs the localized
 * error with the raw text and returns null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Swift;
using UnityEngine;

public class Newton_JsonHelper
{
    public static JObject ParseJson(string str)
    {
        try
        {
            return JObject.Parse(str);
        }
        catch
        {
            LogHelper.LogError("Exception", LanguageMgr.Instance.GetText("NEWTON_JSONHELPER_19", "非法的Json内容：") + str);
            return null;
        }
    }
}
