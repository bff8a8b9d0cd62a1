/*
 * Holds one equipment stat config row: each of six stats (hp, attack, defend, agi, str, mag) has a
 * flat add_ column and an add_*_percent column, both stored as integers, followed by quick and
 * score.
 */
namespace Game.Config
{
    public class EquipPropInfo
    {
        public int id { get; set; }
        public int add_hp { get; set; }
        public int add_attack { get; set; }
        public int add_defend { get; set; }
        public int add_agi { get; set; }
        public int add_str { get; set; }
        public int add_mag { get; set; }
        public int add_hp_percent { get; set; }
        public int add_attack_percent { get; set; }
        public int add_defend_percent { get; set; }
        public int add_agi_percent { get; set; }
        public int add_str_percent { get; set; }
        public int add_mag_percent { get; set; }
        public int quick { get; set; }
        public int score { get; set; }
    }
}
