/*
 * Holds one rank row with its display name, color and sign images, grade and skill level limits,
 * string requirement columns for ordinary and special cases, a loot cooldown and a float star
 * value.
 */
namespace Game.Config
{
    public class RankInfo
    {
        public int rank { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public int sign_bg { get; set; }
        public int sign_icon { get; set; }
        public int grade_limit { get; set; }
        public string ordinary_required { get; set; }
        public string special_required { get; set; }
        public int skill_grade { get; set; }
        public int loot_cd { get; set; }
        public int skill_level_limit { get; set; }
        public float star_value { get; set; }
    }
}
