/*
 * Holds one config row with integer id, course, grade and reward columns.
 */
namespace Game.Config
{
    public class CourseRewardInfo
    {
        public int id { get; set; }
        public int course { get; set; }
        public int grade { get; set; }
        public int reward { get; set; }
    }
}
