/*
 * Holds one skill combo row with used, now and probability columns.
 */
namespace Game.Config
{
    public class SkillComboInfo
    {
        public int id { get; set; }
        public int used { get; set; }
        public int now { get; set; }
        public int probability { get; set; }
    }
}
