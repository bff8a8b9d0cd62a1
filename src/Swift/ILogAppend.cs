using System;

namespace Swift
{
    /// <summary>
    /// A log output bound with LogManager.BindAppend.
    /// </summary>
    public interface ILogAppend
    {
        void LogDebug(object log);
        void LogInfo(object log);
        void LogWarning(object log);
        void LogError(object log);
        void LogException(Exception log);
    }
}
