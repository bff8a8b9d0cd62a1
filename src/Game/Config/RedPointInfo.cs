/*
 * Holds one red point row; prefabs, position, sub_id and disposable are strings, while dev_x and
 * dev_y are integers.
 */
namespace Game.Config
{
    public class RedPointInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string prefabs { get; set; }
        public string position { get; set; }
        public int dev_x { get; set; }
        public int dev_y { get; set; }
        public string sub_id { get; set; }
        public string disposable { get; set; }
        public string desc { get; set; }
    }
}
