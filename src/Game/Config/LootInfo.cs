/*
 * Holds one loot table row with its loot id and group, the result type, id and count, and a rate
 * level with bottom and top bounds.
 */
using UnityEngine;

namespace Game.Config
{
    public class LootInfo
    {
        public int index { get; set; }
        public int lootid { get; set; }
        public int lootgroup { get; set; }
        public int loottype { get; set; }
        public int lootresultid { get; set; }
        public int lootcount { get; set; }
        public int lootratelevel { get; set; }
        public int lootratebottom { get; set; }
        public int lootratetop { get; set; }

    }
}
