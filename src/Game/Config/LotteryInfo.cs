/*
 * Holds one lottery row with type, quality, lower and upper limits and a loot id.
 */
namespace Game.Config
{
    public class LotteryInfo
    {
        public int id { get; set; }
        public int type { get; set; }
        public int quality { get; set; }
        public int lower_limit { get; set; }
        public int upper_limit { get; set; }
        public int loot_id { get; set; }
    }
}
