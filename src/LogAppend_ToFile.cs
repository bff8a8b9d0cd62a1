/*
 * Implements ILogAppend by passing each log level to LogHelper.Log with a bracketed level tag.
 */
using Swift;
using UnityEngine;
using System;

//执行日志写内部文件
public class LogAppend_ToFile : ILogAppend
{
    public void LogDebug(object log)
    {
        LogHelper.Log("[Debug]", log);
    }

    public void LogError(object log)
    {
        LogHelper.Log("[Error]", log);
    }

    public void LogException(Exception log)
    {
        // Exceptions are flattened to the message and stack trace joined by a space.
        string str = log.Message + " " + log.StackTrace;
        LogHelper.Log("[Ex]", str);
    }

    public void LogInfo(object log)
    {
        LogHelper.Log("[Info]", log);
    }

    public void LogWarning(object log)
    {
        LogHelper.Log("[Warning]", log);
    }
}
