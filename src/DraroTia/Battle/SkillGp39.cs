/*
 * Rolls a random number on each call and, when it is at most 85, hits at the grade-scaled
 * percentage; otherwise it makes a default hit.
 */
using Swift;

namespace DraroTia.Battle
{
    /// <summary>
    /// [银手弓]
    /// 
    /// 85%几率造成x%的伤害
    /// </summary>
    public class SkillGp39 : BattleSkill
    {
        /// <summary>
        /// Damage percentage for the successful roll, from 150 at grade 1 to 225 at grade 25; other
        /// grades keep the previous value.
        /// </summary>
        int ratio;

        public SkillGp39(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            int damage = 0;

            // The threshold is fixed at 85 for every grade; the grade changes only how strong the
            // hit is, not how often it lands.
            if (RandomUtil.Instance.RandomRange(1, 101) <= 85)
            {
                // Example: at grade 19 ratio is 200, so a successful roll hits at 200 percent.
                damage = DamageCalc(me, enemy, -1, ratio);
            }
            else
            {
                damage = DamageCalc(me, enemy);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Rises 2 per grade through grade 6, then 3 per grade, then 4 or 5 per grade near the
            // top.
            switch (info.grade)
            {
                case 1: ratio = 150; break;
                case 2: ratio = 152; break;
                case 3: ratio = 154; break;
                case 4: ratio = 156; break;
                case 5: ratio = 158; break;
                case 6: ratio = 160; break;
                case 7: ratio = 163; break;
                case 8: ratio = 166; break;
                case 9: ratio = 169; break;
                case 10: ratio = 172; break;
                case 11: ratio = 175; break;
                case 12: ratio = 178; break;
                case 13: ratio = 181; break;
                case 14: ratio = 184; break;
                case 15: ratio = 187; break;
                case 16: ratio = 190; break;
                case 17: ratio = 193; break;
                case 18: ratio = 196; break;
                case 19: ratio = 200; break;
                case 20: ratio = 204; break;
                case 21: ratio = 208; break;
                case 22: ratio = 212; break;
                case 23: ratio = 216; break;
                case 24: ratio = 220; break;
                case 25: ratio = 225; break;
            }
        }
    }
}
