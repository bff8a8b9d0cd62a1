/*
 * Deals one hit to the enemy whose damage percentage grows with the summed multiple field of every
 * buff in the list GetBuffList returns for that enemy.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [强力破坏猎枪] - 普通攻击 - 弱点打击
    /// 
    /// 根据目标身上现有Buff的层数总和，每层额外增加x%的伤害。
    /// </summary>
    public class SkillGp1128 : BattleSkill
    {
        int ratio;

        public SkillGp1128(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            var buffs = Ibat.GetBuffList(enemy);
            int sum = 0;
            for (int i = 0; i < buffs.Count; i++)
            {
                sum += buffs[i].multiple;
            }

            // With ratio 225 and buff multiples summing to 4, the percentage passed is 100 + 4 *
            // 225 = 1000; an empty buff list leaves it at 100.
            int damage = DamageCalc(me, enemy, -1, 100 + sum * ratio);
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            if (info.grade == 6)
            {
                ratio = 225;
            }
        }
    }
}
