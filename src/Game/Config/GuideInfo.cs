/*
 * Holds one guide row with a group, description text, a replace value and a route id.
 */
namespace Game.Config
{
    public class GuideInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public string desc { get; set; }
        public int replace { get; set; }
        public int route_id { get; set; }
    }
}
