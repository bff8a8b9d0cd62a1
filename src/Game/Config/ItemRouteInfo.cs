/*
 * Holds one item route row linking a route group to a route id by index.
 */
namespace Game.Config
{
    public class ItemRouteInfo
    {
        public int index { get; set; }
        public int route_group { get; set; }
        public int route_id { get; set; }
    }
}
