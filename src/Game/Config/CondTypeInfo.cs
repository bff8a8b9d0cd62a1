/*
 * Config record pairing a condition group id with a description string; it has no behavior.
 */
using UnityEngine;
using Game.Config;

namespace Game.Config
{
    /// <summary>
    /// CondInfo.group
    /// </summary>
    public class CondTypeInfo
    {
        public int id
        {
            get;
            set;
        }
        /// <summary>
        /// 状态说明，前端调试用
        /// </summary>
        public string desc
        {
            get;
            set;
        }
    }
}
