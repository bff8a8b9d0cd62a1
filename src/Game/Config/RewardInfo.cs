/*
 * Holds one reward line keyed by index, with a reward_id, a result type, a result id and a count.
 */
namespace Game.Config
{
    public class RewardInfo
    {
        public int index { get; set; }
        public int reward_id { get; set; }
        public int reward_type { get; set; }
        public int reward_result_id { get; set; }
        public int reward_count { get; set; }
    }
}
