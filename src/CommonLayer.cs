/*
 * Estimates server time on the client from a server start timestamp plus the realtime elapsed
 * since SetServerTimeInfo. It converts such millisecond values to dates and day counts using the
 * stored server time-zone offset, and also wraps resource reads through
 * MileTro.ResourceMgr.Instance. SetServerTimeInfo must be called before the time methods give
 * server-based values; until then the stored times and offset are zero.
 */
using System;
using System.Text;
using Swift;
using MileTro;
using Swift.Lib;
using Game.Config;

public static class CommonLayer
{
    private static long ServerStartTime;                    //服务器启动时间
    private static long ClientStartTick;                    //客户端启动那一刻滴滴答答的时间
    private static long ServerTimeZoneOffset;               //时区偏移量
    private static DateTime clientStartTime;                //客户端启动那一刻所看到的时间
    /// <summary>
    /// Lazy cache; -1 marks a value not yet computed.
    /// </summary>
    private static long ref_time = -1;
    public static long REF_TIME
    {
        get
        {
            if (ref_time == -1)
            {
                // Computed once, with the offset in effect at first read; a later
                // SetServerTimeInfo does not recompute it.
                ref_time = TimeUtil.GetTime("20170101000000", ServerTimeZoneOffset, "yyyyMMddHHmmss");
            }
            return ref_time;
        }
    }
    public static void SetServerTimeInfo(long startTime, long timeZoneOffset)
    {
        ServerStartTime = startTime;
        ServerTimeZoneOffset = timeZoneOffset;
        // Realtime snapshot in ms, paired with startTime so that later elapsed realtime can be
        // added to it.
        ClientStartTick = Convert.ToInt64(UnityEngine.Time.realtimeSinceStartup * 1000);
        clientStartTime = System.DateTime.UtcNow;
    }

    public static int GetServerTimeInSec()
    {
        return (int)(GetServerTime() / 1000);
    }

    public static long GetServerTime()
    {
        var curTick = Convert.ToInt64(UnityEngine.Time.realtimeSinceStartup * 1000);
        // Example: ServerStartTime 1,000,000, ClientStartTick 5,000 and a current tick of 8,000
        // give 1,003,000 ms.
        var curElapseTick = curTick - ClientStartTick;
        return ServerStartTime + curElapseTick;
    }

    public static long GetServerTime(DateTime date)
    {
        return TimeUtil.GetTime(date, ServerTimeZoneOffset);
    }

    public static long GetServerTime(string timeDesc, string format = "yyyyMMddHHmmss")
    {
        var dt = System.DateTime.ParseExact(timeDesc,
            format, System.Globalization.CultureInfo.InvariantCulture);

        return GetServerTime(dt);
    }

    public static bool CheckTimeisSync()
    {
        // Compares wall-clock seconds since SetServerTimeInfo with realtime seconds since then; a
        // gap of 5 s or more returns false, as happens when the system clock is changed.
        int clienttime = (int)(DateTime.UtcNow - clientStartTime).TotalSeconds;
        // ClientStartTick is in ms and is integer-divided to whole seconds before it is subtracted
        // from the float seconds.
        int servertime = (int)(UnityEngine.Time.realtimeSinceStartup - ClientStartTick / 1000);

        if (Math.Abs(clienttime - servertime) < 5)
        {
            return true;
        }

        return false;
    }

    public static string DumpServerTime()
    {
        return string.Format("[ServerTime]ServerStartTime={0}, ServerTimeZoneOffset={1}, ClientStartTick={2}, CurTick={3}",
             ServerStartTime, ServerTimeZoneOffset, ClientStartTick, Convert.ToInt64(UnityEngine.Time.realtimeSinceStartup * 1000));
    }

    public static long GetServerActiveTime()
    {
        // Based on unscaledTime since game start, not on the server clock.
        return (long)(UnityEngine.Time.unscaledTime * 1000);
    }


    public static DateTime GetServerDateTime()
    {
        var curTick = GetServerTime();
        return GetServerDateTime(curTick);
    }

    public static DateTime GetServerDateTime(long serverTime)
    {
        return TimeUtil.GetDateTime(serverTime, ServerTimeZoneOffset);
    }

    public static bool IsSameDayForServerTime(long t1, long t2)
    {
        return TimeUtil.IsSameDay(t1, t2, ServerTimeZoneOffset);
    }
    public static int GetGameDay(long time)
    {
        // Whole days since REF_TIME, truncated toward zero: REF_TIME plus 3.5 days of ms gives 3,
        // and times less than a day before REF_TIME also give 0.
        return (int)((time - REF_TIME) / 86400000L);
    }

    public static int GetTimeSinceStartup()
    {
        return System.Convert.ToInt32(UnityEngine.Time.realtimeSinceStartup);
    }

    public static long GetServerTimeByWeek(int week)
    {
        return TimeUtil.GetTimeByWeek(week, ServerTimeZoneOffset);
    }

    public static bool ExistFile(string name)
    {
        return MileTro.ResourceMgr.Instance.Exist(name);
    }

    public static string ReadText(string name)
    {
        return ReadText(name, Encoding.UTF8);
    }

    public static string ReadText(string name, Encoding format)
    {
        return MileTro.ResourceMgr.Instance.ReadString(name, format);
    }

    public static byte[] ReadBytes(string name)
    {
        return MileTro.ResourceMgr.Instance.ReadBytes(name);
    }

    public static byte[] ReadBytesSafe(string name)
    {
        // Returns null instead of reading when the resource is absent.
        if (!MileTro.ResourceMgr.Instance.Exist(name))
            return null;
        return MileTro.ResourceMgr.Instance.ReadBytes(name);
    }
}
