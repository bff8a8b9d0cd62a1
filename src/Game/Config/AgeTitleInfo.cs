/*
 * Config record for a title tied to an age range, holding its name, minimum and maximum age and a
 * reward value as plain auto-properties.
 */
using UnityEngine;
using Game.Config;

namespace Game.Config
{
    public class AgeTitleInfo
    {
        public int id
        {
            get;
            set;
        }
        /// <summary>
        /// 头衔名称
        /// </summary>
        public string title
        {
            get;
            set;
        }
        /// <summary>
        /// 最小年龄
        /// </summary>
        public int min_age
        {
            get;
            set;
        }
        /// <summary>
        /// 最大年龄
        /// </summary>
        public int max_age
        {
            get;
            set;
        }
        /// <summary>
        /// 奖励
        /// </summary>
        public int drawing
        {
            get;
            set;
        }
    }
}
