/*
 * Hits the enemy at 150 percent when it carries any one of the Bleed, Poisoning or Cutting buffs,
 * and at 100 percent otherwise.
 */
namespace DraroTia.Battle
{
    //强力破坏的猎枪（红）
    public class SkillGp1130 : BattleSkill
    {
        public SkillGp1130(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = 0;
            // The OR short-circuits, so later HasBuff checks run only when earlier ones fail; one
            // matching buff is enough for the stronger branch.
            if (Ibat.HasBuff(enemy, BuffID.Bleed) || Ibat.HasBuff(enemy, BuffID.Poisoning) || Ibat.HasBuff(enemy, BuffID.Cutting))
            {
                damage = DamageCalc(me, enemy, -1, 150);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 100);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }
}
