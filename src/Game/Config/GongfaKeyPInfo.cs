/*
 * Holds one gongfa key-point row, linked by gongfa_id and floor, with a reward and effect text.
 */
namespace Game.Config
{
    public class GongfaKeyPInfo
    {
        public int id { get; set; }
        public int gongfa_id { get; set; }
        public int floor { get; set; }
        public int reward { get; set; }
        public string effect_desc { get; set; }
    }
}
