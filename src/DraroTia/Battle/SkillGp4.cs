/*
 * Turns a burst of several hits into one damage number: it computes one ordinary hit, multiplies
 * it by the number of non-final hits, adds a final hit at 100 plus lastaddition percent, and
 * applies the sum in a single SkillDamage call. SetParams sets both the hit count and the final
 * bonus from info.grade on each call.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [爆裂冲锋锤]
    /// 
    /// 连续攻击3-6次，最后一击额外造成150%-280%的伤害
    /// </summary>
    public class SkillGp4 : BattleSkill
    {
        /// <summary>
        /// 连续攻击次数
        /// </summary>
        int times;
        /// <summary>
        /// 最后一击额外增伤
        /// </summary>
        int lastaddition;

        public SkillGp4(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int total = 0;
            // Every non-final hit reuses this one computed value instead of calling DamageCalc
            // again for each hit.
            int hit = DamageCalc(me, enemy, 0, 100, -1, 1);

            // Example: with times 4 and hit 500, the three non-final hits add up to 1500.
            total = hit * (times - 1);
            // Continuing the example, lastaddition 160 makes the final hit 260 percent, and its
            // result is added to the 1500.
            hit = DamageCalc(me, enemy, -1, 100 + lastaddition);
            total += hit;

            // Passes false as the last argument whatever info.ignore_dodge holds, unlike the other
            // skills, so the whole burst is one call with one outcome.
            Ibat.SkillDamage(enemy, info.damage_type, total, false);
        }

        void SetParams()
        {
            // times is 3 for grades 1 to 5, 4 for 6 to 10, 5 for 11 to 20 and 6 for 21 to 30,
            // while lastaddition climbs from 150 to 280.
            switch (info.grade)
            {
                case 1: times = 3; lastaddition = 150; break;
                case 2: times = 3; lastaddition = 152; break;
                case 3: times = 3; lastaddition = 154; break;
                case 4: times = 3; lastaddition = 156; break;
                case 5: times = 3; lastaddition = 158; break;
                case 6: times = 4; lastaddition = 160; break;
                case 7: times = 4; lastaddition = 163; break;
                case 8: times = 4; lastaddition = 166; break;
                case 9: times = 4; lastaddition = 170; break;
                case 10: times = 4; lastaddition = 175; break;
                case 11: times = 5; lastaddition = 180; break;
                case 12: times = 5; lastaddition = 185; break;
                case 13: times = 5; lastaddition = 190; break;
                case 14: times = 5; lastaddition = 195; break;
                case 15: times = 5; lastaddition = 200; break;
                case 16: times = 5; lastaddition = 205; break;
                case 17: times = 5; lastaddition = 210; break;
                case 18: times = 5; lastaddition = 215; break;
                case 19: times = 5; lastaddition = 220; break;
                case 20: times = 5; lastaddition = 225; break;
                case 21: times = 6; lastaddition = 230; break;
                case 22: times = 6; lastaddition = 235; break;
                case 23: times = 6; lastaddition = 240; break;
                case 24: times = 6; lastaddition = 245; break;
                case 25: times = 6; lastaddition = 250; break;
                case 26: times = 6; lastaddition = 255; break;
                case 27: times = 6; lastaddition = 260; break;
                case 28: times = 6; lastaddition = 265; break;
                case 29: times = 6; lastaddition = 270; break;
                case 30: times = 6; lastaddition = 280; break;
            }
        }
    }
}
