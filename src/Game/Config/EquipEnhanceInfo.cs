/*
 * Holds one equipment enhancement config row; every column is an integer, including rank, grade,
 * the limit and value columns, level_id and effect.
 */
namespace Game.Config{
    public class EquipEnhanceInfo
    {
        public int id { get; set; }
        public int rank { get; set; }
        public int grade { get; set; }
        public int required { get; set; }
        public int enhance_limit { get; set; }
        public int enhance_value { get; set; }
        public int level_id { get; set; }
        public int effect { get; set; }
    }
}
