/*
 * Holds one neili level row with level names, exp, item cost, limit and loot columns, and
 * NeiliBreakType gives the breakthrough codes 0, 1 and 2.
 */
namespace Game.Config
{
    public class NeiliInfo
    {
        public int id { get; set; }
        public int level_id { get; set; }
        public int exlevel_id { get; set; }//副等级
        public string level_name { get; set; }
        public string sub_level_name { get; set; }//副等级的名称
        public string sub_level_progress_name { get; set; }//副等级投影的名称
        public int exp { get; set; }
        public int exp_cycle { get; set; }//经验恢复时间
        public int item_id { get; set; }
        public int item_num { get; set; }
        public int add_prop { get; set; }
        public string add_prop_desc { get; set; }
        public int drug_limit { get; set; }
        public int breath_limit { get; set; }
        public int break_type { get; set; }//说明是否是大突破
        public int loot_id { get; set; }//突破奖励ID，大突破小突破均可使用
        public int equip_box { get; set; }// 装备魔盒
        public int drug_box { get; set; }// 药品魔盒
    }

    public class NeiliBreakType
    {
        /// <summary>
        /// nobreak is 0, the default value of an unset int.
        /// </summary>
        public const int nobreak = 0;
        public const int small = 1;//小突破
        public const int big = 2;//大突破
    }
}
