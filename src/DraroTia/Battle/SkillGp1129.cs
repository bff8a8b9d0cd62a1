/*
 * Deals one plain hit: DamageCalc runs with its default arguments and SkillDamage applies the
 * result, passing true as its last argument only when info.ignore_dodge is 0.
 */
namespace DraroTia.Battle
{
    //强力破坏的猎枪（红）
    public class SkillGp1129 : BattleSkill
    {
        public SkillGp1129(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = DamageCalc(me, enemy);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }
}
