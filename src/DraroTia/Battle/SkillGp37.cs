/*
 * Spends 35 percent of the caster's hp value as self-damage and adds a grade-scaled multiple of
 * that amount to a normal hit on the enemy. The combined amount is passed through
 * BattleCalc.DamagePress_Int before use. The self-damage call is made before the enemy's, and both
 * go through SkillDamage with the same damage type and dodge flag.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [鼓动心律身铠]
    /// 
    /// 消耗自身35%生命，并额外造成该数值x%的伤害
    /// </summary>
    public class SkillGp37 : BattleSkill
    {
        /// <summary>
        /// Percentage of the self-damage added as bonus damage; grades outside 1 to 30 keep the
        /// previous value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp37(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            // Example: hp 2000 gives 2000 * 35 / 100 = 700 self-damage.
            int realDmg = (int)Math.Round(me.hp * 35f / 100f);
            // Continuing the example, ratio 300 adds 700 * 300 / 100f = 2100 to the hit.
            int ratioDmg = (int)Math.Round(realDmg * ratio / 100f);
            // The bonus is added before DamagePress_Int, so that call shapes the base hit and the
            // bonus together.
            int total = DamageCalc(me, enemy, -1, 100, -1, 0) + ratioDmg;
            total = BattleCalc.DamagePress_Int(me, total);
            // The self-damage amount is the one computed before any pressing; only the enemy's
            // total is passed through DamagePress_Int.
            Ibat.SkillDamage(me, info.damage_type, realDmg, info.ignore_dodge == 0);
            Ibat.SkillDamage(enemy, info.damage_type, total, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Grows 5 per grade from 200 to 260 at grade 13, then 10 per grade to 430 at grade 30.
            switch (info.grade)
            {
                case 1: ratio = 200; break;
                case 2: ratio = 205; break;
                case 3: ratio = 210; break;
                case 4: ratio = 215; break;
                case 5: ratio = 220; break;
                case 6: ratio = 225; break;
                case 7: ratio = 230; break;
                case 8: ratio = 235; break;
                case 9: ratio = 240; break;
                case 10: ratio = 245; break;
                case 11: ratio = 250; break;
                case 12: ratio = 255; break;
                case 13: ratio = 260; break;
                case 14: ratio = 270; break;
                case 15: ratio = 280; break;
                case 16: ratio = 290; break;
                case 17: ratio = 300; break;
                case 18: ratio = 310; break;
                case 19: ratio = 320; break;
                case 20: ratio = 330; break;
                case 21: ratio = 340; break;
                case 22: ratio = 350; break;
                case 23: ratio = 360; break;
                case 24: ratio = 370; break;
                case 25: ratio = 380; break;
                case 26: ratio = 390; break;
                case 27: ratio = 400; break;
                case 28: ratio = 410; break;
                case 29: ratio = 420; break;
                case 30: ratio = 430; break;
            }
        }
    }
}
