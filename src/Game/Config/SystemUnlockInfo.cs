/*
 * Holds one system unlock row with a condition and a sort order.
 */
namespace Game.Config
{
    public class SystemUnlockInfo
    {
        public int id { get; set; }
        public int condition { get; set; }
        public int sort { get; set; }
    }
}
