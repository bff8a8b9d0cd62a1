/*
 * Hits the enemy, then heals the caster by a grade-dependent percentage of the damage just
 * computed. RunSkill calls SetParams on every use, so ratio always reflects the current info.grade
 * before the heal is worked out.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [纳米弓弩]
    /// 
    /// 攻击后按造成伤害的x%回复自身生命。
    /// </summary>
    public class SkillGp17 : BattleSkill
    {
        /// <summary>
        /// Heal share as a percentage of damage; grades outside 1 to 30 match no case and leave the
        /// previous value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp17(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);

            // The heal uses the value DamageCalc returned, not whatever SkillDamage ends up
            // applying. Example: damage 1234 at ratio 65 gives 80210 / 100f = 802.1, which rounds
            // to 802; Math.Round sends exact halves to the even neighbour.
            int val = (int)Math.Round(damage * ratio / 100f);
            Ibat.Heal(me, val, 2);
        }

        void SetParams()
        {
            // Rises by 1 per grade from 60 up to grade 19, then by 2 per grade to 100 at grade 30.
            switch (info.grade)
            {
                case 1: ratio = 60; break;
                case 2: ratio = 61; break;
                case 3: ratio = 62; break;
                case 4: ratio = 63; break;
                case 5: ratio = 64; break;
                case 6: ratio = 65; break;
                case 7: ratio = 66; break;
                case 8: ratio = 67; break;
                case 9: ratio = 68; break;
                case 10: ratio = 69; break;
                case 11: ratio = 70; break;
                case 12: ratio = 71; break;
                case 13: ratio = 72; break;
                case 14: ratio = 73; break;
                case 15: ratio = 74; break;
                case 16: ratio = 75; break;
                case 17: ratio = 76; break;
                case 18: ratio = 77; break;
                case 19: ratio = 78; break;
                case 20: ratio = 80; break;
                case 21: ratio = 82; break;
                case 22: ratio = 84; break;
                case 23: ratio = 86; break;
                case 24: ratio = 88; break;
                case 25: ratio = 90; break;
                case 26: ratio = 92; break;
                case 27: ratio = 94; break;
                case 28: ratio = 96; break;
                case 29: ratio = 98; break;
                case 30: ratio = 100; break;
            }
        }
    }
}
