/*
 * Holds one skill tree floor row with a condition and a reward id for each floor.
 */
namespace Game.Config
{
    public class SkillTreeFloorInfo
    {
        public int floor { get; set; }
        public int condition { get; set; }
        public int reward_id { get; set; }
    }
}
