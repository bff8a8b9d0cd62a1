/*
 * Rolls a random number on each call and, when it is at most ratio, hits at 200 percent; otherwise
 * it hits at 100 percent. Only the chance depends on info.grade, read fresh by SetParams on each
 * call.
 */
using Swift;

namespace DraroTia.Battle
{
    /// <summary>
    /// [极光心星衣]
    /// 
    /// 有x%几率造成2倍伤害
    /// </summary>
    public class SkillGp25 : BattleSkill
    {
        /// <summary>
        /// Roll threshold, 80 at grade 1 up to 100 at grade 25; grades outside 1 to 25 keep the
        /// previous value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp25(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            // Fixed for every grade, unlike the threshold.
            int strongRatio = 200;

            int damage = 0;
            // The check is inclusive and independent on each call, so earlier strong hits make
            // later ones no more or less likely.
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
            // Rises by 1 every two grades up to grade 9, then by 1 per grade from grade 9 onward
            // to 100.
            switch (info.grade)
            {
                case 1: ratio = 80; break;
                case 2: ratio = 80; break;
                case 3: ratio = 81; break;
                case 4: ratio = 81; break;
                case 5: ratio = 82; break;
                case 6: ratio = 82; break;
                case 7: ratio = 83; break;
                case 8: ratio = 83; break;
                case 9: ratio = 84; break;
                case 10: ratio = 85; break;
                case 11: ratio = 86; break;
                case 12: ratio = 87; break;
                case 13: ratio = 88; break;
                case 14: ratio = 89; break;
                case 15: ratio = 90; break;
                case 16: ratio = 91; break;
                case 17: ratio = 92; break;
                case 18: ratio = 93; break;
                case 19: ratio = 94; break;
                case 20: ratio = 95; break;
                case 21: ratio = 96; break;
                case 22: ratio = 97; break;
                case 23: ratio = 98; break;
                case 24: ratio = 99; break;
                case 25: ratio = 100; break;
            }
        }
    }
}
