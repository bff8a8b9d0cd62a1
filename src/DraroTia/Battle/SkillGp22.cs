/*
 * Adds a grade-scaled bonus to the hit when the enemy carries the Zhongdu buff, and hits at 100
 * percent otherwise. SetParams runs at the start of each call, so the bonus follows the current
 * info.grade.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [火弦弩]
    /// 
    /// 对中毒状态目标额外造成x%的伤害
    /// </summary>
    public class SkillGp22 : BattleSkill
    {
        /// <summary>
        /// Extra percentage added on top of the base 100, not the whole multiplier; grades outside
        /// 1 to 25 keep the previous value.
        /// </summary>
        int ratio;

        public SkillGp22(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int damage = 0;

            if (Ibat.HasBuff(enemy, BuffID.Zhongdu))
            {
                // Example: at grade 10 ratio is 130, so the percentage passed is 230.
                damage = DamageCalc(me, enemy, -1, 100 + ratio);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 100);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Steps of 1 per grade from 120 through grade 9, then steps of 2 from 130 at grade 10
            // to 160 at grade 25.
            switch (info.grade)
            {
                case 1: ratio = 120; break;
                case 2: ratio = 121; break;
                case 3: ratio = 122; break;
                case 4: ratio = 123; break;
                case 5: ratio = 124; break;
                case 6: ratio = 125; break;
                case 7: ratio = 126; break;
                case 8: ratio = 127; break;
                case 9: ratio = 128; break;
                case 10: ratio = 130; break;
                case 11: ratio = 132; break;
                case 12: ratio = 134; break;
                case 13: ratio = 136; break;
                case 14: ratio = 138; break;
                case 15: ratio = 140; break;
                case 16: ratio = 142; break;
                case 17: ratio = 144; break;
                case 18: ratio = 146; break;
                case 19: ratio = 148; break;
                case 20: ratio = 150; break;
                case 21: ratio = 152; break;
                case 22: ratio = 154; break;
                case 23: ratio = 156; break;
                case 24: ratio = 158; break;
                case 25: ratio = 160; break;
            }
        }
    }
}
