/*
 * Config row for a lottery customization entry: an id, a count, a loot id, an active value and a
 * lottery type, stored as plain auto-properties.
 */
using UnityEngine;
using Game.Config;

namespace Game.Config
{
    public class LotteryCustomInfo
    {
        public int id
        {
            get;
            set;
        }

        public int num
        {
            get;
            set;
        }

        public int lootid
        {
            get;
            set;
        }

        public int active
        {
            get;
            set;
        }

        public int lotterytype
        {
            get;
            set;
        }
    }
}
