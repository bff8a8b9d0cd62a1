using System.Collections.Generic;
using System.Threading;

namespace Swift.TimerUtil
{
    /// <summary>
    /// Timers over one clock. Schedule fires every timer that is due, earliest first; a timer
    /// with an interval is then due again interval milliseconds later, one without is removed.
    /// </summary>
    public class TimerGenerator
    {
        private class Timer
        {
            public int Id;
            public long Due;
            public int Interval;
            public TimerCallback Callback;
            public object State;
        }

        private readonly GetCurTimeCallback getCurTime;
        private readonly List<Timer> timers = new List<Timer>();
        private int lastId;

        public TimerGenerator(GetCurTimeCallback getCurTime)
        {
            this.getCurTime = getCurTime;
        }

        /// <summary>
        /// Returns the timer's id, never 0.
        /// </summary>
        public int SetTimer(string name, long delay, int interval, TimerCallback onTimer, object state)
        {
            Timer t = new Timer { Id = ++lastId, Due = getCurTime() + delay, Interval = interval, Callback = onTimer, State = state };
            timers.Add(t);
            return t.Id;
        }

        public void DeleteTimer(int id)
        {
            timers.RemoveAll(t => t.Id == id);
        }

        public void Schedule()
        {
            long now = getCurTime();
            Timer next;
            while ((next = Earliest(now)) != null)
            {
                if (next.Interval > 0)
                    next.Due += next.Interval;
                else
                    timers.Remove(next);
                next.Callback(next.State);
            }
        }

        private Timer Earliest(long now)
        {
            Timer best = null;
            foreach (Timer t in timers)
            {
                if (t.Due <= now && (best == null || t.Due < best.Due))
                    best = t;
            }
            return best;
        }
    }
}
