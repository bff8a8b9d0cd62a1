/*
 * Hits at 150 percent when the enemy's energy is below 200, and otherwise at DamageCalc's default
 * percentage.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [纯银狼牙棒]
    /// 
    /// 对能量低于200的对手造成1.5x伤害。
    /// </summary>
    public class SkillGp38 : BattleSkill
    {
        public SkillGp38(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = 0;
            // The check is strict: energy of exactly 200 takes the normal branch.
            if (enemy.energy < 200)
            {
                damage = DamageCalc(me, enemy, -1, 150);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }
}
