/*
 * Before attacking, moves a grade-scaled share of the enemy's current energy to the caster when
 * enemy.skillcost_1 is at least 500, then deals a normal hit. The transfer comes first, so the hit
 * is computed after the energy has changed hands.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [热能导弹]
    /// 
    /// 攻击技能消耗不低于500的敌人时，偷取对方x%的能量。
    /// </summary>
    public class SkillGp18 : BattleSkill
    {
        /// <summary>
        /// Percentage of the enemy's energy taken; grades outside 1 to 20 keep the previous value,
        /// 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp18(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            // A cost of exactly 500 still qualifies; 499 skips the transfer entirely.
            if (enemy.skillcost_1 >= 500)
            {
                // Example: energy 300 at ratio 12 gives 3600 / 100f = 36, and that same 36 is
                // passed both to LoseEnergy and to EarnEnergy.
                int val = (int)Math.Round(enemy.energy * ratio / 100f);
                Ibat.LoseEnergy(enemy, val, 0);
                Ibat.EarnEnergy(me, val, 0);
            }

            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Goes up by 1 every two grades, from 9 at grades 1 and 2 to 18 at grades 19 and 20.
            switch (info.grade)
            {
                case 1: ratio = 9; break;
                case 2: ratio = 9; break;
                case 3: ratio = 10; break;
                case 4: ratio = 10; break;
                case 5: ratio = 11; break;
                case 6: ratio = 11; break;
                case 7: ratio = 12; break;
                case 8: ratio = 12; break;
                case 9: ratio = 13; break;
                case 10: ratio = 13; break;
                case 11: ratio = 14; break;
                case 12: ratio = 14; break;
                case 13: ratio = 15; break;
                case 14: ratio = 15; break;
                case 15: ratio = 16; break;
                case 16: ratio = 16; break;
                case 17: ratio = 17; break;
                case 18: ratio = 17; break;
                case 19: ratio = 18; break;
                case 20: ratio = 18; break;
            }
        }
    }
}
