using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The log file: each message is appended to log.txt under persistentDataPath as one line of
/// time, tag and text, then shown in the engine's log. Engine log messages reach the file through
/// LogFromUnity (bound to Application.logMessageReceived), except those shown from here.
/// </summary>
public static class LogHelper
{
    private static readonly object gate = new object();
    [ThreadStatic]
    private static bool showing;

    public static string LogFile
    {
        get { return Path.Combine(Application.persistentDataPath, "log.txt"); }
    }

    public static void Log(string msg)
    {
        Log("[Log]", msg);
    }

    public static void Log(string tag, object msg)
    {
        Write(tag, msg);
        Show(LogType.Log, tag + " " + msg);
    }

    public static void LogError(string msg)
    {
        Write("[Error]", msg);
        Show(LogType.Error, msg);
    }

    public static void LogError(string tag, string format, params object[] args)
    {
        string msg = args.Length > 0 ? string.Format(format, args) : format;
        Write("[Error]", tag + " " + msg);
        Show(LogType.Error, tag + " " + msg);
    }

    public static void LogFromUnity(string condition, string stackTrace, LogType type)
    {
        if (showing)
            return;
        bool withStack = type == LogType.Error || type == LogType.Exception;
        Write("[" + type + "]", withStack ? condition + "\n" + stackTrace : condition);
    }

    private static void Write(string tag, object msg)
    {
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + tag + " " + msg + Environment.NewLine;
        lock (gate)
        {
            File.AppendAllText(LogFile, line);
        }
    }

    private static void Show(LogType type, string text)
    {
        showing = true;
        try
        {
            if (type == LogType.Error)
                Debug.LogError(text);
            else
                Debug.Log(text);
        }
        finally
        {
            showing = false;
        }
    }
}
