/*
 * Keeps two time bases, both measured in UTC: milliseconds since the class was first initialised,
 * and milliseconds or seconds since 2018-01-01 UTC. ToDateTime turns a seconds count from NowS
 * back into a local DateTime.
 */
using System;

namespace Base.Network
{
    /// <summary>
    /// 日期时间操作的相关类
    /// </summary>
    public static class TimeUtils
    {
        /// <summary>
        /// 计时基准
        /// </summary>
        private static readonly DateTime BaseTime;
        public static readonly DateTime DT2018Utc; // DT2018=2018-1-1 00:00:00

        static TimeUtils()
        {
            // 这里用UTC计时，不然客户端本地时间增加/减少1小时，帧同步就会出问题
            DT2018Utc = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Captured once in the static constructor, so Time counts from the first use of this
            // class.
            BaseTime = DateTime.UtcNow;
        }

        #region 时间表示...

        /// <summary>
        /// 当前时间,从登入游戏开始,到目前为止的时间
        /// </summary>
        public static Int32 Time => unchecked((Int32) ((DateTime.UtcNow - BaseTime).Ticks / (10 * 1000)));

        /// <summary>
        /// 返回UTC当前的毫秒
        /// </summary>
        /// <returns></returns>
        public static Int64 NowMs()
        {
            // A tick is 100 ns, so dividing by 10000 gives milliseconds; for example 1.5 s is
            // 15,000,000 ticks, which gives 1500.
            return (DateTime.UtcNow - DT2018Utc).Ticks / 10000;
        }

        /// <summary>
        /// 返回UTC当前的秒
        /// </summary>
        /// <returns></returns>
        public static Int32 NowS()
        {
            // The cast drops any fractional second.
            return (Int32) (DateTime.UtcNow - DT2018Utc).TotalSeconds;
        }

        /// <summary>
        /// 转时间,将时间seconds转成c#时间
        /// </summary>
        public static DateTime ToDateTime(Int32 timeS)
        {
            var dt = DT2018Utc;
            dt = dt.AddSeconds(timeS);

            // Shifts from UTC to the machine's zone, so ToDateTime(NowS()) gives the local wall
            // clock to the second.
            return dt.ToLocalTime();
        }
        

        #endregion
    }
}
