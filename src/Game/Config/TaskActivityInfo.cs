/*
 * Holds one activity task row with type, needed amount and loot id.
 */
namespace Game.Config
{
    public class TaskActivityInfo
    {
        public int id { get; set; }
        public int activity_type { get; set; }
        public int activity_need { get; set; }
        public int loot_id { get; set; }
    }
}
