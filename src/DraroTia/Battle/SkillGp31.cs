/*
 * Counts its own calls and alternates: odd-numbered calls make a 100 percent hit and even-numbered
 * calls a 300 percent hit, each with different extra DamageCalc arguments.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [鎏金麒麟肩章]
    /// 
    /// 每2次攻击释放一次，造成3倍伤害。
    /// </summary>
    public class SkillGp31 : BattleSkill
    {
        int count;

        public SkillGp31(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            count++;

            int damage = 0;
            // Calls 1, 3 and 5 take the normal branch; calls 2, 4 and 6 take the triple branch.
            // The count lives on the instance.
            if (count % 2 == 1)
            {
                damage = DamageCalc(me, enemy, 0, 100, -1, 1);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 300, 1, 1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }
    }
}
