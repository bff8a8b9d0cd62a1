/*
 * Rolls a random number on each call and, when the roll is at most ratio, hits with a stronger
 * multiplier; otherwise it hits at 100 percent. Both the chance, through SetParams, and the strong
 * multiplier depend on info.grade.
 */
using Swift;

namespace DraroTia.Battle
{
    /// <summary>
    /// [冰冻火箭刃]
    /// 
    /// 有x%几率造成2.0倍伤害（20级时2.5倍）
    /// </summary>
    public class SkillGp24 : BattleSkill
    {
        /// <summary>
        /// Threshold the random roll is compared against; grades outside 1 to 20 keep the previous
        /// value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp24(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            // Only grade exactly 20 gets 250; every other grade, including any above 20, uses 200.
            int strongRatio = info.grade == 20 ? 250 : 200;

            int damage = 0;
            // The comparison is inclusive, so raising ratio widens the range of rolls that take
            // the strong branch; each call rolls independently.
            if (RandomUtil.Instance.RandomRange(1, 101) <= ratio)
            {
                damage = DamageCalc(me, enemy, -1, strongRatio);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 100);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Runs from 70 at grade 1 to 95 at grade 20, mostly 1 per grade and 2 per grade from
            // grade 14 on.
            switch (info.grade)
            {
                case 1: ratio = 70; break;
                case 2: ratio = 71; break;
                case 3: ratio = 71; break;
                case 4: ratio = 73; break;
                case 5: ratio = 74; break;
                case 6: ratio = 75; break;
                case 7: ratio = 76; break;
                case 8: ratio = 77; break;
                case 9: ratio = 78; break;
                case 10: ratio = 79; break;
                case 11: ratio = 80; break;
                case 12: ratio = 81; break;
                case 13: ratio = 82; break;
                case 14: ratio = 83; break;
                case 15: ratio = 85; break;
                case 16: ratio = 87; break;
                case 17: ratio = 89; break;
                case 18: ratio = 91; break;
                case 19: ratio = 93; break;
                case 20: ratio = 95; break;
            }
        }
    }
}
