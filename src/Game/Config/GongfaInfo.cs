/*
 * Holds one gongfa config row with id, name, grade and a condition column.
 */
namespace Game.Config
{
    public class GongfaInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public int grade { get; set; }
        public int condition { get; set; }
    }
}
