/*
 * Deals one hit with DamageCalc's default arguments and applies it through SkillDamage; it changes
 * no other state.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [生命吸甲衣]
    /// 
    /// 普通攻击，无额外效果
    /// </summary>
    public class SkillGp28 : BattleSkill
    {
        public SkillGp28(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }
}
