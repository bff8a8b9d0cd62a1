/*
 * Holds one map chapter row with its id and name.
 */
namespace Game.Config
{
    public class MapChapterInfo
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
