namespace Game.Config
{
    /// <summary>
    /// One row of the item compose table.
    /// </summary>
    public class ItemComposeInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public int cost_num { get; set; }
        public int reward_item { get; set; }
    }
}
