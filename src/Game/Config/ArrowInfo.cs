/*
 * Config record for a guide arrow: a name, a prefabs lookup key, a position string, a rotation and
 * two adjustment offsets, all plain auto-properties with no checks.
 */
using UnityEngine;
using Game.Config;

namespace Game.Config
{
    public class ArrowInfo
    {
        public int id
        {
            get;
            set;
        }
        /// <summary>
        /// 箭头名称
        /// </summary>
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// 用于拿ArrowMgr里面的gm
        /// </summary>
        public string prefabs
        {
            get;
            set;
        }
        /// <summary>
        /// 箭头位置
        /// </summary>
        public string position
        {
            get;
            set;
        }
        /// <summary>
        /// 箭头方向
        /// </summary>
        public int rotation
        {
            get;
            set;
        }
        /// <summary>
        /// 箭头适配
        /// </summary>
        public int dev_x
        {
            get;
            set;
        }
        /// <summary>
        /// 箭头适配
        /// </summary>
        public int dev_y
        {
            get;
            set;
        }
    }
}
