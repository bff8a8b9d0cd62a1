/*
 * Forwards period and load samples to an optional static IPerfomanceData sink; while
 * performanceData is null, every call is dropped.
 */
using UnityEngine;


namespace Swift
{
    internal class PerformanceUtil
    {
        public interface IPerfomanceData
        {
            void AddPeriodData(string key, int value);
            void AddLoadData(string key, int load);
        }

        /// <summary>
        /// Set by outside code; each call reads it afresh, so the sink can be swapped or cleared at
        /// any time.
        /// </summary>
        public static IPerfomanceData performanceData = null;

        public static void AddPeriodData(string key, int value)
        {
            if (performanceData != null)
            {
                performanceData.AddPeriodData(key, value);
            }
        }

        public static void AddLoadData(string key, int load)
        {
            if (performanceData != null)
            {
                performanceData.AddLoadData(key, load);
            }
        } 
    }    
}
