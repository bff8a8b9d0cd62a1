/*
 * Holds one item config row and two static helpers: ItemTypeDefine for item type codes and
 * EquipSubtypeDefine for equipment slot codes. Each helper's GetName passes a text key and the
 * Chinese name to LanguageMgr.Instance.GetText and returns string.Empty for codes without a case.
 * EquipSubtypeDefine.GetAllTypes builds the list of slot codes from the numeric range between its
 * first and last constants, so the constants and that range must stay in step.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class ItemInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int sub_type { get; set; }
        public int rank { get; set; }
        public int limit { get; set; }
        public int stacked { get; set; }
        public int usable { get; set; }
        public int once { get; set; }
        public int relation { get; set; }
        public string desc { get; set; }
        public int icon { get; set; }
        public int level_id { get; set; }
        public int route_group {get;set;}
        public int sort { get; set; }
        public int compose { get; set; }
        public int condition { get; set; }
    }

    public static class ItemTypeDefine
    {
        public const int EXP = 1;// 经验卡
        public const int Consume = 2;// 消耗品
        public const int Spirit = 3; // 残片
        public const int RandomHero = 4;// 英雄随机卡
        public const int TimeItem = 5;//时间道具
        public const int Drug = 6; //提升内力的药物或者丹药
        public const int NeiLi = 7; // 魔盒
        /// <summary>
        /// Equip and RTool jump to 100 and 101, so item type codes are not contiguous and cannot be
        /// listed by a counting loop the way equipment subtypes are.
        /// </summary>
        public const int Equip = 100; // 装备类
        public const int RTool = 101; // 未知道具


        public static string GetName(int val)
        {
            switch (val)
            {
                case EXP: return LanguageMgr.Instance.GetText("ITEMINFO_66", "经验");
                case Consume: return LanguageMgr.Instance.GetText("ITEMINFO_67", "消耗品");
                case Spirit: return LanguageMgr.Instance.GetText("ITEMINFO_68", "残片");
                case RandomHero: return LanguageMgr.Instance.GetText("ITEMINFO_69", "英雄随机卡");
                case TimeItem: return LanguageMgr.Instance.GetText("ITEMINFO_70", "时间道具");
                case Drug: return LanguageMgr.Instance.GetText("ITEMINFO_71", "内力丹药");
                case NeiLi: return LanguageMgr.Instance.GetText("ITEMINFO_78","魔盒");
                case Equip: return LanguageMgr.Instance.GetText("ITEMINFO_72", "装备");
                case RTool: return LanguageMgr.Instance.GetText("ITEMINFO_73", "未知道具");
            }
            return string.Empty;
        }
    }

    public static class EquipSubtypeDefine
    {
        /// <summary>
        /// Subtype codes 1 to 8 must stay contiguous, because GetAllTypes steps from Weapon to Belt
        /// by one.
        /// </summary>
        public const int Weapon = 1; // 武器
        public const int Armor = 2; // 衣服
        public const int Ring = 3; // 戒指
        public const int Shoes = 4; // 鞋子
        public const int Book = 5;  // 魔法书

        public const int Trousers = 6;//裤子
        public const int Shoulder = 7;//护肩
        public const int Belt = 8;// 腰带


        /// <summary>
        /// Builds a new list on each call, so callers may change it freely; with the current
        /// constants it yields [1, 2, 3, 4, 5, 6, 7, 8].
        /// </summary>
        public static List<int> GetAllTypes()
        {
            List<int> ea = new List<int>();
            // A new subtype numbered after Belt is left out unless this upper bound is moved to
            // it.
            for(int i = Weapon;i <= Belt;i++)
            {
                ea.Add(i);
            }
            return ea;
        }


        public static string GetName(int val)
        {
            switch (val)
            {
                case Weapon: return LanguageMgr.Instance.GetText("ITEMINFO_108", "武器");
                case Armor: return LanguageMgr.Instance.GetText("ITEMINFO_109", "衣服");
                case Ring: return LanguageMgr.Instance.GetText("ITEMINFO_110", "戒指");
                case Shoes: return LanguageMgr.Instance.GetText("ITEMINFO_111", "鞋子");
                case Book: return LanguageMgr.Instance.GetText("ITEMINFO_114", "魔法书");

                case Trousers: return LanguageMgr.Instance.GetText("ITEMINFO_115", "裤子");
                case Shoulder: return LanguageMgr.Instance.GetText("ITEMINFO_116", "护肩");
                case Belt: return LanguageMgr.Instance.GetText("ITEMINFO_117", "腰带");
            }
            // Any code outside 1 to 8 reaches this line and yields an empty string rather than an
            // error.
            return string.Empty;
        }
    }
}
