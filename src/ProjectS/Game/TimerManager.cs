using System;
using System.Threading;

namespace ProjectS.Game
{
    /// <summary>
    /// Repeating timers in whole seconds, run on Global's real-time timers (so they fire from
    /// Global.ScheduleTimer, once a frame).
    /// </summary>
    public static class TimerManager
    {
        /// <summary>
        /// Calls onTime every intervalSec seconds, repeat times (forever when negative); returns
        /// the id RemoveTimer takes.
        /// </summary>
        public static long runTimeUpdate(int intervalSec, Action onTime, int repeat = -1)
        {
            int id = 0;
            int left = repeat;
            TimerCallback tick = state =>
            {
                onTime();
                if (left > 0 && --left == 0)
                    Global.DeleteRealTimer(ref id);
            };
            id = Global.realTimerOb.SetTimer("TimerManager", intervalSec * 1000L, intervalSec * 1000, tick, null);
            return id;
        }

        public static void RemoveTimer(long timerId)
        {
            int id = (int)timerId;
            Global.DeleteRealTimer(ref id);
        }
    }
}
