/*
 * Deals a normal hit, then moves 10 percent of the enemy's remaining energy to the caster when
 * enemy.skillcost_1 is at least 400.
 */
using System;

namespace DraroTia.Battle
{
    /// <summary>
    /// [真银战钩斧]
    /// 
    /// 攻击技能消耗不低于400的敌人后，偷取对方10%的能量
    /// </summary>
    public class SkillGp41 : BattleSkill
    {
        public SkillGp41(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
            // The transfer comes after the hit, so it reads the enemy's energy as it stands after
            // SkillDamage has run.
            if (enemy.skillcost_1 >= 400)
            {
                // Example: energy 250 gives 25, which is taken from the enemy and given to the
                // caster.
                int val = (int)Math.Round(enemy.energy * 0.1f);
                Ibat.LoseEnergy(enemy, val, 0);
                Ibat.EarnEnergy(me, val, 0);
            }
        }
    }
}
