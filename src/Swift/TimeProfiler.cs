/*
 * Adds up named timing samples in a static map while profiling is switched on, then reports them.
 * BeginProfile creates a ProfileData for a new name and restarts its QueryPerformance; EndProfile
 * reads the elapsed time and adds it to the total, the count and the worst case. Both report
 * methods format every entry, switch profiling off and clear the map, so SetActiveFlag(true) is
 * needed before the next round.
 */
using System.Collections.Generic;

namespace Swift
{
    public class ProfileData
    {
        public float worstTime;
        public float time;
        public int count;        
        public QueryPerformance timer;

        public ProfileData()
        {
            // worstTime starts at -1 so the first sample always replaces it; time is the sum in
            // milliseconds, so time/count is the mean.
            worstTime = -1f;
            count = 0;
            time = 0f;            
            timer = new QueryPerformance();
        }
    }

    public static class TimeProfiler
    {
        private static Dictionary<string, ProfileData> tMap = new Dictionary<string, ProfileData>();
        private static bool actFlag = false;

        public static void SetActiveFlag(bool f)
        {
            actFlag = f;
        }

        /// <summary>
        /// 标志开始跟踪
        /// </summary>
        public static void BeginProfile(string name)
        {
            // While profiling is off, Begin and End do nothing and record no names.
            if (!actFlag)
            {
                return;
            }
            ProfileData data = null;
            if (!tMap.TryGetValue(name, out data))
            {
                data = new ProfileData();
                tMap.Add(name, data);
            }
            // Start() resets the timer, so calling Begin again with the same name before End
            // discards the earlier start.
            data.timer.Start();
        }

        /// <summary>
        /// 标志结束跟踪
        /// </summary>
        public static void EndProfile(string name)
        {
            if (!actFlag)
            {
                return;
            }
            // The name must have been begun while profiling was on; turning profiling on between
            // Begin and End makes this indexer throw KeyNotFoundException.
            ProfileData data = tMap[name];
            // Elapsed time is read before stopping, and only this interval is added to the total.
            float time = (float)data.timer.ElapsedMilliseconds;
            data.timer.Stop();
            data.time += time;
            data.count++;
            if (time > data.worstTime)
            {
                data.worstTime = time;
            }
            tMap[name] = data;
        }

        public static bool IsActive()
        {
            return actFlag;
        }

        public static string LogProfileResult(string fileName)
        {
            string log = "time profile\n";
            foreach (KeyValuePair<string, ProfileData> e in tMap)
            {
                log += "name: " + e.Key + ", count: " + e.Value.count +
                    ", time: " + e.Value.time + ", worstTime: " + e.Value.worstTime + "\n";
            }
            // Profiling is switched off and the map cleared after reporting, so each report covers
            // only one round of samples.
            actFlag = false;
            // WriteAllText replaces any existing file at fileName.
            System.IO.File.WriteAllText(fileName, log);
            LogManager.Instance.Debug("finish profile!");
            tMap.Clear();
            return log;
        }

        public static string LogToConsole()
        {
            string log = "time profile\n";
            foreach (KeyValuePair<string, ProfileData> e in tMap)
            {
                log += "name: " + e.Key + ", count: " + e.Value.count +
                    ", time: " + e.Value.time + ", worstTime: " + e.Value.worstTime + "\n";
            }
            actFlag = false;
            System.Console.WriteLine(log);
            tMap.Clear();
            return log;
        }
    }
}
