/*
 * Holds one loot type row with id, name and description.
 */
namespace Game.Config
{
    public class LootTypeInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
    }
}
