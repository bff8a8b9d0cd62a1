/*
 * Holds connection settings and two timer generators. One reads Unity's real time since startup
 * and the other its unscaled time, both converted to milliseconds. Timers are created and removed
 * through the Set and Delete helpers, and ScheduleTimer calls Schedule on both generators in turn.
 */
using System;
using UnityEngine;
using Swift.TimerUtil;
using Swift;
using System.Threading;
using UnityEngine.SceneManagement;
using DraroTia;

public class Global
{
    public static string Chanel = "test";             // 说明所属平台
    public static UInt16 DistId = 1;                // 说明区服号

    public static int LoginPort = 5821;
    public static string LoginIp
    {
        get { return GlobalConst.LoginIp; }
    }
    public static string LoginAccount = "";
    public static string LoginPwd = "1234";

    public static readonly TimerGenerator realTimerOb = null;
    private static readonly TimerGenerator activeTimerOb = null;

    /// <summary>
    /// The static constructor builds both generators before any static member is used, replacing
    /// the null field initializers.
    /// </summary>
    static Global()
    {
        realTimerOb = new TimerGenerator(new GetCurTimeCallback(GetRealTime));
        activeTimerOb = new TimerGenerator(new GetCurTimeCallback(GetActiveTime));
    }

    private static long GetRealTime()
    {
        // Float seconds are truncated to whole milliseconds; for example, 12.3456 s becomes 12345.
        return (long)(Time.realtimeSinceStartup * 1000);
    }

    private static long GetActiveTime()
    {
        return (long)(Time.unscaledTime * 1000);
    }

    public static int SetRealTimer(string _timerName, long _delay, TimerCallback _onTimer, object _state = null)
    {
        return realTimerOb.SetTimer(_timerName, _delay, 0, _onTimer, _state);
    }

    public static void DeleteRealTimer(ref int timerId)
    {
        // An id of 0 means there is no timer. The id is reset to 0 after deletion, so a second
        // call returns at once.
        if (timerId == 0)
            return;

        realTimerOb.DeleteTimer(timerId);
        timerId = 0;
    }

    public static int SetActiveTime(string _timerName, long _delay, TimerCallback _onTimer, object _state = null)
    {
        return activeTimerOb.SetTimer(_timerName, _delay, 0, _onTimer, _state);
    }

    /// <summary>
    /// Same contract as DeleteRealTimer, applied to the unscaled-time generator.
    /// </summary>
    public static void DeleteActiveTimer(ref int timerId)
    {
        if (timerId == 0)
            return;

        activeTimerOb.DeleteTimer(timerId);
        timerId = 0;
    }

    public static void ScheduleTimer()
    {
        realTimerOb.Schedule();
        activeTimerOb.Schedule();
    }
}
