/*
 * Holds the sect exp cost for each grade.
 */
namespace Game.Config
{
    public class SectGradeInfo
    {
        public int grade { get; set; }
        public int cost_sect_exp { get; set; }


    }
}
