/*
 * Holds one report row with description, type and target.
 */
namespace Game.Config
{
    public class ReportInfo
    {
        public int id { get; set; }
        public string desc { get; set; }
        public int type { get; set; }
        public int target { get; set; }
    }
}
