using Base.Network;
using Swift;
using UnityEngine;

namespace ProjectS.Game
{
    /// <summary>
    /// Keeps a server clock in seconds that advances locally once per timer tick.
    /// </summary>
    public class GameTime
    {
        public static GameTime Instance = new GameTime();

        private long ServerNow;

        private long TimerID;

        public long Now
        {
            get
            {
                return this.ServerNow;
            }
        }

        /// <summary>
        /// If the string does not parse, the clock falls back to the local TimeUtils.NowS().
        /// </summary>
        public void SetServerTime(string strtime)
        {
            if (!long.TryParse(strtime, out ServerNow))
                this.ServerNow = TimeUtils.NowS();
            
            // The timer of an earlier call is stopped, so the clock keeps one tick a second.
            Stop();
            Start();
        }

        public void Start()
        {
            this.TimerID = TimerManager.runTimeUpdate(1, TimeStep, -1);
        }

        public void Stop()
        {
            TimerManager.RemoveTimer(TimerID);
        }

        /// <summary>
        /// Each tick adds one second and raises the "TimeStep" event.
        /// </summary>
        private void TimeStep()
        {
            this.ServerNow += 1;
            EventSystemManager.Instance.Execute("TimeStep", null);
        }
    }
}
