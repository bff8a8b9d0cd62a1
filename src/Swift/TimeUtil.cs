using System;
using System.Globalization;

namespace Swift
{
    /// <summary>
    /// Times are milliseconds since 1970-01-01 UTC. A time-zone offset (tz) is in milliseconds
    /// too, added to UTC to give the wall clock of that zone (CommonLayer passes the server's);
    /// the overloads without one use this machine's local zone.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetTime()
        {
            return GetTime(DateTime.UtcNow);
        }

        public static int GetTimeInSecs()
        {
            return (int)(GetTime() / 1000);
        }

        /// <summary>
        /// A date that is not UTC is taken as local time.
        /// </summary>
        public static long GetTime(DateTime date)
        {
            return (long)(date.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// The date is read as the wall clock of the zone tz.
        /// </summary>
        public static long GetTime(DateTime date, long tz)
        {
            return (long)(DateTime.SpecifyKind(date, DateTimeKind.Utc) - Epoch).TotalMilliseconds - tz;
        }

        public static long GetTime(string date, long tz, string format)
        {
            return GetTime(DateTime.ParseExact(date, format, CultureInfo.InvariantCulture), tz);
        }

        public static DateTime GetDateTime(long time)
        {
            return Epoch.AddMilliseconds(time).ToLocalTime();
        }

        /// <summary>
        /// The wall clock of the zone tz at that time.
        /// </summary>
        public static DateTime GetDateTime(long time, long tz)
        {
            return DateTime.SpecifyKind(Epoch.AddMilliseconds(time + tz), DateTimeKind.Unspecified);
        }

        public static DateTime GetTodayDate()
        {
            return DateTime.Today;
        }

        /// <summary>
        /// Local midnight that starts the day holding the time.
        /// </summary>
        public static long GetZeroTime(long time)
        {
            return GetTime(GetDateTime(time).Date);
        }

        public static int GetHourOfDay(long time)
        {
            return GetDateTime(time).Hour;
        }

        /// <summary>
        /// Whether both times fall on one calendar day in the zone tz.
        /// </summary>
        public static bool IsSameDay(long t1, long t2, long tz)
        {
            return GetDateTime(t1, tz).Date == GetDateTime(t2, tz).Date;
        }

        /// <summary>
        /// Midnight in the zone tz that starts the given day of the current week, which runs from
        /// Monday (1) to Sunday (7).
        /// </summary>
        public static long GetTimeByWeek(int week, long tz)
        {
            DateTime today = GetDateTime(GetTime(), tz).Date;
            int todayIndex = ((int)today.DayOfWeek + 6) % 7;
            return GetTime(today.AddDays(week - 1 - todayIndex), tz);
        }

        /// <summary>
        /// Calendar days from the first date to the second (negative when the second is earlier),
        /// with each day starting at dayStartHour.
        /// </summary>
        public static int DaysBetweenTwoDateTime(DateTime from, DateTime to, int dayStartHour = 0)
        {
            return (to.AddHours(-dayStartHour).Date - from.AddHours(-dayStartHour).Date).Days;
        }
    }
}
