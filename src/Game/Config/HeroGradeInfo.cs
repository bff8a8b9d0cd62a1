/*
 * Holds per-grade hero upgrade costs in money, hero exp and dust, plus a growth ratio, keyed by
 * grade rather than by an id.
 */
namespace Game.Config
{
    public class HeroGradeInfo
    {
        public int grade { get; set; }
        public int cost_money { get; set; }
        public int cost_hero_exp { get; set; }
        public int cost_dust { get; set;}
        public int grow_ratio { get; set; }
    }
}
