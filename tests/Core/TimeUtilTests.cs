/*
 * Checks that TimeUtil's day rules depend on the offset passed in: two instants an hour apart
 * share a UTC day but fall on different days at UTC+8.
 */
using System;
using Swift;
using Xunit;

namespace Tests
{
    public class TimeUtilTests
    {
        [Fact]
        public void DayRulesFollowTheTimeZoneOffset()
        {
            const long tz = 8 * 3600 * 1000L;
            // 2024-03-01 23:30 at UTC+8 is 15:30 UTC; an hour later it is the 2nd there, still the 1st in UTC.
            long t1 = TimeUtil.GetTime("20240301233000", tz, "yyyyMMddHHmmss");
            long t2 = t1 + 3600 * 1000L;
            Assert.Equal(TimeUtil.GetTime(new DateTime(2024, 3, 1, 15, 30, 0, DateTimeKind.Utc)), t1);
            Assert.True(TimeUtil.IsSameDay(t1, t2, 0));
            Assert.False(TimeUtil.IsSameDay(t1, t2, tz));
            Assert.Equal(new DateTime(2024, 3, 2, 0, 30, 0), TimeUtil.GetDateTime(t2, tz));
            // Midnight of the local date converted back is t2 less its 30 minutes past midnight.
            Assert.Equal(t2 - 30 * 60 * 1000L, TimeUtil.GetTime(TimeUtil.GetDateTime(t2, tz).Date, tz));
            Assert.Equal(1, TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(t1, tz), TimeUtil.GetDateTime(t2, tz)));
            // With the trailing 8, 23:00 and 07:00 the next day count as 0 days apart, unlike the
            // call above without it, which counts 1.
            Assert.Equal(0, TimeUtil.DaysBetweenTwoDateTime(new DateTime(2024, 3, 1, 23, 0, 0), new DateTime(2024, 3, 2, 7, 0, 0), 8));
        }
    }
}
