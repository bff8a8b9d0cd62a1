/*
 * Before attacking, moves a grade-scaled share of the enemy's current energy to the caster when
 * enemy.skillcost_1 is at most 300, then deals a normal hit. The transfer happens before the
 * damage is computed.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [玄铁双刃剑]
    /// 
    /// 攻击技能消耗不高于300的敌人时，偷取对方60%-95%的能量。
    /// </summary>
    public class SkillGp21 : BattleSkill
    {
        /// <summary>
        /// Percentage of the enemy's energy taken, from 60 to 95; grades outside 1 to 20 keep the
        /// previous value.
        /// </summary>
        int ratio;

        public SkillGp21(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            // A cost of exactly 300 qualifies, and so does any lower cost, including 0.
            if (enemy.skillcost_1 <= 300)
            {
                // Example: energy 400 at ratio 75 gives 30000 / 100f = 300, which is removed from
                // the enemy and handed to the caster as one amount.
                int val = (int)Math.Round(enemy.energy * ratio / 100f);
                Ibat.LoseEnergy(enemy, val, 0);
                Ibat.EarnEnergy(me, val, 0);
            }

            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Steps of 1 per grade through grade 4, then steps of 2 from 65 at grade 5 to 95 at
            // grade 20.
            switch (info.grade)
            {
                case 1: ratio = 60; break;
                case 2: ratio = 61; break;
                case 3: ratio = 62; break;
                case 4: ratio = 63; break;
                case 5: ratio = 65; break;
                case 6: ratio = 67; break;
                case 7: ratio = 69; break;
                case 8: ratio = 71; break;
                case 9: ratio = 73; break;
                case 10: ratio = 75; break;
                case 11: ratio = 77; break;
                case 12: ratio = 79; break;
                case 13: ratio = 81; break;
                case 14: ratio = 83; break;
                case 15: ratio = 85; break;
                case 16: ratio = 87; break;
                case 17: ratio = 89; break;
                case 18: ratio = 91; break;
                case 19: ratio = 93; break;
                case 20: ratio = 95; break;
            }
        }
    }
}
