/*
 * Counts its own calls and makes every fifth one a 400 percent hit, with the other calls at 100
 * percent.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [推进式火箭炮]
    /// 
    /// 每第5次攻击释放一次强化版攻击，造成400%的伤害
    /// </summary>
    public class SkillGp13 : BattleSkill
    {
        /// <summary>
        /// Kept per instance across calls and never reset here, so the cycle continues from battle
        /// turn to battle turn.
        /// </summary>
        int count;

        public SkillGp13(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            count++;

            int damage = 0;
            // Calls 1 to 4 leave a nonzero remainder and take the normal branch; calls 5, 10, 15
            // and so on leave 0 and take the 400 branch.
            if (count % 5 > 0)
            {
                damage = DamageCalc(me, enemy, -1, 100, 0, 1);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 400, 1, 1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }

}
