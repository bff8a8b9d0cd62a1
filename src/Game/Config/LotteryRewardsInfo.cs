/*
 * Holds one lottery reward row that names a next_id, with a times count and loot id.
 */
namespace Game.Config
{
    public class LotteryRewardsInfo
    {
        public int id { get; set; }
        public int next_id { get; set; }
        public int times { get; set; }
        public int loot_id { get; set; }
    }
}
