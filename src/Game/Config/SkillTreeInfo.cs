/*
 * Holds one skill tree node row with floor, skill group, name, an initial value, and an item id
 * and count.
 */
namespace Game.Config
{
    public class SkillTreeInfo
    {
        public int id { get; set; }
        public int floor { get; set; }
        public int skill_group { get; set; }
        public string name { get; set; }
        public int initial { get; set; }
        public int item_id { get; set; }
        public int item_num { get; set; }
    }
}
