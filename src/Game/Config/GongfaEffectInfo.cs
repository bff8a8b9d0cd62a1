/*
 * Holds one gongfa effect config row for a grade and floor, with a reward id, description text,
 * point columns, an item count and a score.
 */
namespace Game.Config
{
    public class GongfaEffectInfo
    {
        public int id { get; set; }
        public int grade { get; set; }
        public int floor { get; set; }
        public int reward { get; set; }
        public string effect_desc { get; set; }
        public int gongfa_point { get; set; }
        public int key_point { get; set; }
        public int item_num { get; set; }
        public int score { get; set; }
    }
}
