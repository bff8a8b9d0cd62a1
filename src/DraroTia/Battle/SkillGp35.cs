/*
 * Counts its own calls and makes every third one a grade-scaled strong hit, while the other calls
 * hit at 100 percent. The two branches pass different extra arguments to DamageCalc, so they
 * differ in more than the percentage.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [真银鳗鱼刺早]
    /// 
    /// 每第3次攻击造成x%的伤害
    /// </summary>
    public class SkillGp35 : BattleSkill
    {
        /// <summary>
        /// Call counter that persists across calls on the same instance.
        /// </summary>
        int count;
        /// <summary>
        /// Whole damage percentage for the strong hit; grades outside 1 to 30 keep the previous
        /// value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp35(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            count++;

            int damage = 0;
            // Calls 1 and 2 take the normal branch; calls 3, 6, 9 take the strong branch.
            if (count % 3 > 0)
            {
                damage = DamageCalc(me, enemy, 0, 100, -1, 1);
            }
            else
            {
                // Example: at grade 17 ratio is 300, so every third hit is computed at 300
                // percent.
                damage = DamageCalc(me, enemy, -1, ratio, 1, 1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Grows 5 per grade from 200 to 260 at grade 13, then 10 per grade to 430 at grade 30.
            switch (info.grade)
            {
                case 1: ratio = 200; break;
                case 2: ratio = 205; break;
                case 3: ratio = 210; break;
                case 4: ratio = 215; break;
                case 5: ratio = 220; break;
                case 6: ratio = 225; break;
                case 7: ratio = 230; break;
                case 8: ratio = 235; break;
                case 9: ratio = 240; break;
                case 10: ratio = 245; break;
                case 11: ratio = 250; break;
                case 12: ratio = 255; break;
                case 13: ratio = 260; break;
                case 14: ratio = 270; break;
                case 15: ratio = 280; break;
                case 16: ratio = 290; break;
                case 17: ratio = 300; break;
                case 18: ratio = 310; break;
                case 19: ratio = 320; break;
                case 20: ratio = 330; break;
                case 21: ratio = 340; break;
                case 22: ratio = 350; break;
                case 23: ratio = 360; break;
                case 24: ratio = 370; break;
                case 25: ratio = 380; break;
                case 26: ratio = 390; break;
                case 27: ratio = 400; break;
                case 28: ratio = 410; break;
                case 29: ratio = 420; break;
                case 30: ratio = 430; break;
            }
        }
    }
}
