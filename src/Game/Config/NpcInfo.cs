/*
 * Holds one NPC row with display columns, rank, camp, grade, a chief value and a fight_id.
 */
namespace Game.Config
{
    public class NpcInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public int camp { get; set; }
        public int icon { get; set; }
        public int grade { get; set; }
        public string desc { get; set; }
        public int chief { get; set; }
        public int fight_id { get; set; }
    }
}
