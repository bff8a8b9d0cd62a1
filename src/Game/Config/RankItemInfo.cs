/*
 * Holds one rank item row linking a rank to a neili id and a compose star count.
 */
namespace Game.Config
{
    public class RankItemInfo
    {
        public int rank { get; set; }
        public string name { get; set; }
        public int neili_id { get; set; }
        public int compose_star { get; set; }
    }
}
