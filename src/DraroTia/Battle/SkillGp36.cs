/*
 * Adds a grade-scaled bonus to the hit when the enemy carries the ShangHenJiaShen buff; without it
 * the skill makes a default hit. SetParams reads info.grade at the start of each call.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [黄金腰带]
    /// 
    /// 对带有伤痕加深状态的目标额外造成x%的伤害。
    /// </summary>
    public class SkillGp36 : BattleSkill
    {
        /// <summary>
        /// Bonus percentage added to the base 100, not the full multiplier; grades outside 1 to 25
        /// keep the previous value.
        /// </summary>
        int ratio;

        public SkillGp36(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int damage = 0;

            if (Ibat.HasBuff(enemy, BuffID.ShangHenJiaShen))
            {
                // Example: at grade 20 ratio is 140, so the percentage passed is 240.
                damage = DamageCalc(me, enemy, -1, 100 + ratio);
            }
            else
            {
                // Uses DamageCalc's defaults rather than an explicit 100, unlike the bonus branch.
                damage = DamageCalc(me, enemy);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Goes up 1 per grade from 110 through grade 9, then 2 per grade to 150 at grade 25.
            switch (info.grade)
            {
                case 1: ratio = 110; break;
                case 2: ratio = 111; break;
                case 3: ratio = 112; break;
                case 4: ratio = 113; break;
                case 5: ratio = 114; break;
                case 6: ratio = 115; break;
                case 7: ratio = 116; break;
                case 8: ratio = 117; break;
                case 9: ratio = 118; break;
                case 10: ratio = 120; break;
                case 11: ratio = 122; break;
                case 12: ratio = 124; break;
                case 13: ratio = 126; break;
                case 14: ratio = 128; break;
                case 15: ratio = 130; break;
                case 16: ratio = 132; break;
                case 17: ratio = 134; break;
                case 18: ratio = 136; break;
                case 19: ratio = 138; break;
                case 20: ratio = 140; break;
                case 21: ratio = 142; break;
                case 22: ratio = 144; break;
                case 23: ratio = 146; break;
                case 24: ratio = 148; break;
                case 25: ratio = 150; break;
            }
        }
    }
}
