/*
 * Config types for conditions: CondInfo holds one condition row with its group, type and raw
 * parameter string, CondStateDefine names the two state values, and CondShowDefine keeps one
 * shared list of condition type codes.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Config;

namespace Game.Config
{
    public class CondInfo
    {
        public int id
        {
            get;
            set;
        }
        /// <summary>
        /// 逻辑组
        /// </summary>
        public int group
        {
            get;
            set;
        }
        /// <summary>
        /// 条件类型
        /// </summary>
        public int condition_type
        {
            get;
            set;
        }
        /// <summary>
        /// 条件参数
        /// </summary>
        public string condition_value
        {
            // Kept raw; StatisticProfile.GetPropValue splits the first condition of a group on '#'
            // into integers that it reads by index.
            get;
            set;
        }
        public string desc
        {
            get;
            set;
        }
        public string tip
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 条件状态
    /// 1：开启，条件已达成，可以获得物品
    /// 0：关闭，条件未达成，不可以获得也不用显示
    /// </summary>
    public class CondStateDefine
    {
        public const int NO = 0;
        public const int YES = 1;
    }

    public class CondShowDefine
    {
        /// <summary>
        /// The list is static readonly, so the reference cannot be reassigned but its contents can
        /// still be changed.
        /// </summary>
        public static readonly List<int> One = new List<int> { 401, 402, 403, 502, 503, 504, 506, 507, 509, 510, 512, 514, 515, 520, 523, 524, 525 };
    }
}
