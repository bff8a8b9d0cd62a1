/*
 * Holds one combat stat config row for a fighter, and DamageTypeDefine maps damage-type codes to
 * localized names. GetName passes a text key and the Chinese name to LanguageMgr.Instance.GetText,
 * and returns string.Empty for any code it has no case for.
 */
namespace Game.Config
{
    public class FightInfo
    {
        public int id { get; set; }
        public int hp { get; set; }
        public int attack { get; set; }
        public int defend { get; set; }
        public int agi { get; set; }
        public int str { get; set; }
        public int mag { get; set; }
        /// <summary>
        /// These three resistance columns are named after the three DamageTypeDefine constants that
        /// GetName handles.
        /// </summary>
        public int weapon_resistance { get; set; }
        public int surgery_resistance { get; set; }
        public int magic_resistance { get; set; }
        public int skill_1 { get; set; }
        public int skill_2_combo { get; set; }
        public int skill_2 { get; set; }
        public int skill_3_combo { get; set; }
        public int skill_3 { get; set; }
        public int neili { get; set; }
        public int quick { get; set; }
        public int hit { get; set; }
        public int dodge { get; set; }
        public int block { get; set; }
        public int ctc { get; set; }
        public int ctcp { get; set; }
        public int energy { get; set; }
    }

    public static class DamageTypeDefine
    {
        /// <summary>
        /// A is 0 and has no case in GetName, so GetName(0) returns string.Empty.
        /// </summary>
        public const int A = 0;
        /// <summary>
        /// The values are not in declaration order: Surgery is 1 and Weapon is 2, the same numbers
        /// SkillCategoryDefine uses.
        /// </summary>
        public const int Weapon = 2; // 兵器
        public const int Surgery = 1; // 外功
        public const int Magic = 3; //内功


        public static string GetName(int dt)
        {
            switch (dt)
            {
                case Weapon: return LanguageMgr.Instance.GetText(("FIGHTINFO_73"), "兵器");
                case Surgery: return LanguageMgr.Instance.GetText(("FIGHTINFO_75"), "外功");
                case Magic: return LanguageMgr.Instance.GetText(("FIGHTINFO_77"), "内功");
            }
            return string.Empty;
        }
    }
}
