/*
 * Holds one role growth row with rg_id, a loot id and a description.
 */
using UnityEngine;

namespace Game.Config
{
    public class RoleGrowInfo
    {
        public int id { get; set; }
        public int rg_id { get; set; }
        public int loot { get; set; }
        public string desc { get; set; }
    }
}
