/*
 * Holds one hero config row with identity and display columns, one skill, six base stats as
 * integers and six matching growth rates as floats.
 */
namespace Game.Config
{
    public class HeroInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public int camp { get; set; }
        public int type { get; set; }
        public int skill_1 { get; set; }
        public int hp_init { get; set; }
        public int attack_init { get; set; }
        public int defend_init { get; set; }
        public int agi_init { get; set; }
        public int str_init { get; set; }
        public int mag_init { get; set; }
        /// <summary>
        /// The grow values are float while the *_init values are int, so in C# the sum of an init
        /// value and a growth term is a float and needs a cast to be stored back as an int.
        /// </summary>
        public float hp_grow { get; set; }
        public float attack_grow { get; set; }
        public float defend_grow { get; set; }
        public float agi_grow { get; set; }
        public float str_grow { get; set; }
        public float mag_grow { get; set; }
        public int icon { get; set; }
        public string dialogue { get; set; }
    }
}
