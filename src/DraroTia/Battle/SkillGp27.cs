/*
 * Hits the enemy and then heals the caster by a grade-dependent percentage of the damage computed,
 * with SetParams refreshing ratio from info.grade on each call. The heal follows the damage call,
 * so it is based on DamageCalc's return value rather than on anything SkillDamage reports.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [吸血心脏刃]
    /// 
    /// 攻击附带吸血
    /// </summary>
    public class SkillGp27 : BattleSkill
    {
        /// <summary>
        /// Heal percentage, from 50 at grade 1 to 85 at grade 25; grades outside that range keep
        /// the previous value.
        /// </summary>
        int ratio;

        public SkillGp27(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
            // Example: damage 1000 at ratio 55 gives 55000 / 100f = 550 healed; a damage of 0
            // heals 0.
            int val = (int)Math.Round(damage * ratio / 100f);
            Ibat.Heal(me, val, 2);
        }

        void SetParams()
        {
            // Rises 1 per grade through grade 14 at 63, then 2 per grade to 85.
            switch (info.grade)
            {
                case 1: ratio = 50; break;
                case 2: ratio = 51; break;
                case 3: ratio = 52; break;
                case 4: ratio = 53; break;
                case 5: ratio = 54; break;
                case 6: ratio = 55; break;
                case 7: ratio = 56; break;
                case 8: ratio = 57; break;
                case 9: ratio = 58; break;
                case 10: ratio = 59; break;
                case 11: ratio = 60; break;
                case 12: ratio = 61; break;
                case 13: ratio = 62; break;
                case 14: ratio = 63; break;
                case 15: ratio = 65; break;
                case 16: ratio = 67; break;
                case 17: ratio = 69; break;
                case 18: ratio = 71; break;
                case 19: ratio = 73; break;
                case 20: ratio = 75; break;
                case 21: ratio = 77; break;
                case 22: ratio = 79; break;
                case 23: ratio = 81; break;
                case 24: ratio = 83; break;
                case 25: ratio = 85; break;

            }
        }
    }
}
