/*
 * Holds one stage row and, after Init, the derived Npcs list built from the three npc columns.
 * Npcs, bonusDic and ProductDic are created empty with each instance, and Init fills only Npcs.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class StageInfo
    {
        public int id { get; set; }
        public int pre_id { get; set; }
        public int type { get; set; }
        public string process_desc { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public int npc_1 { get; set; }
        public int npc_2 { get; set; }
        public int npc_3 { get; set; }
        public int reward_id { get; set; }
        public int loot_id { get; set; }
        public int x_pos { get; set; }
        public int order { get; set; }
        public int level_type { get; set; }
        public int dialogue { get; set; }
        public int chapter { get; set; }
        public int sequence { get; set; }//周目
        public int forbid_jump { get; set; }//条件满足时，是否禁止跳过战斗

        //加载后处理数据-----------------------------------------------
        public List<int> Npcs = new List<int>();
        /// <summary>
        /// Maps an int key to a list of int arrays, and Init leaves it empty.
        /// </summary>
        public Dictionary<int, List<int[]>> bonusDic = new Dictionary<int, List<int[]>>();

        /// <summary>
        /// Appends to Npcs without clearing it, so a second call adds the same ids again; it always
        /// returns true.
        /// </summary>
        public bool Init()
        {
            // A zero npc column is an empty slot and is skipped, so Npcs holds only nonzero ids in
            // slot order: npc_1=5, npc_2=0, npc_3=7 gives [5, 7], and an index into Npcs need not
            // equal the slot number.
            if (npc_1 != 0)
            {
                Npcs.Add(npc_1);
            }
            if (npc_2 != 0)
            {
                Npcs.Add(npc_2);
            }
            if (npc_3 != 0)
            {
                Npcs.Add(npc_3);
            }
            return true;
        }

        //产出增加比例
        public Dictionary<int, float> ProductDic = new Dictionary<int, float>();
    }
}
