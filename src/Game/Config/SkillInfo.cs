/*
 * Holds one skill config row and, in SkillCategoryDefine, the category codes with a GetName that
 * returns localized text. Codes 1 to 3 share their numbers with DamageTypeDefine, but here 0 is
 * None and GetName gives it a name, while DamageTypeDefine.GetName returns an empty string for 0.
 * SkillCategoryDefine.GetName returns string.Empty for any other code.
 */
namespace Game.Config
{
    public class SkillInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public string name { get; set; }
        public int category { get; set; }
        public int damage_type { get; set; }
        public int rank { get; set; }
        public int grade { get; set; }
        public int need_item { get; set; }
        public int vitality { get; set; }
        public int understand { get; set; }
        public int effect_type { get; set; }
        /// <summary>
        /// Each stat ratio except attack_ratio has a companion *_ratio_type column.
        /// </summary>
        public int attack_ratio { get; set; }
        public int agi_ratio { get; set; }
        public int agi_ratio_type { get; set; }
        public int str_ratio { get; set; }
        public int str_ratio_type { get; set; }
        public int magi_ratio { get; set; }
        public int magi_ratio_type { get; set; }
        public int add_damage { get; set; }
        /// <summary>
        /// The buff lists are kept as raw strings, and nothing in this class splits them.
        /// </summary>
        public string self_buff { get; set; }
        public string enemy_buff { get; set; }
        public int script { get; set; }
        public int combo_update_type { get; set; }
        public int combo_update_effect { get; set; }
        public int ignore_defense { get; set; }//被无视防御百分比
        public int ignore_dodge { get; set; }//被无视闪避百分比
        public string desc { get; set; }
        public string guide { get; set; }
        public string label { get; set; }
        public int icon { get; set; }
        public int exp { get; set; }
        public int reward_id { get; set; }
        public string reward_desc { get; set; }
    }

    public static class SkillCategoryDefine
    {
       public const int None = 0;
       public const int Surgery = 1; // 外功
        public const int Weapon = 2;  // 兵器
        public const int Magic = 3; // 内功

        /// <summary>
        /// Passes the key and the Chinese text to LanguageMgr.Instance.GetText, as the other
        /// GetName helpers do.
        /// </summary>
        public static string GetName(int dt)
        {
            switch (dt)
            {
                case None: return LanguageMgr.Instance.GetText(("SKILLINFO_130"), "奇术");
                case Surgery: return LanguageMgr.Instance.GetText(("SKILLINFO_132"), "外功");
                case Weapon: return LanguageMgr.Instance.GetText(("SKILLINFO_134"), "兵器");
                case Magic: return LanguageMgr.Instance.GetText(("SKILLINFO_136"), "内功");
            }
            return string.Empty;
        }
    }
}
