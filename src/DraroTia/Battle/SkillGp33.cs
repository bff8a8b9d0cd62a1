/*
 * Counts its own calls and makes every seventh one a grade-scaled strong hit, with all other calls
 * making a default hit. SetParams refreshes ratio before the counter moves, so a grade change
 * applies even to the call that triggers the strong hit.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [架羽追击剑]
    /// 
    /// 每第7次攻击释放，造成x%的伤害
    /// </summary>
    public class SkillGp33 : BattleSkill
    {
        /// <summary>
        /// Call counter kept for the lifetime of the instance and never reset here.
        /// </summary>
        int count;
        /// <summary>
        /// Whole damage percentage for the strong hit, not a bonus on 100; grades outside 1 to 30
        /// keep the previous value, 0 on a new instance.
        /// </summary>
        int ratio;

        public SkillGp33(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            count++;

            int damage = 0;
            // Calls 1 to 6 leave a remainder and take the default hit; calls 7, 14, 21 leave 0 and
            // use ratio.
            if (count % 7 > 0)
            {
                damage = DamageCalc(me, enemy);
            }
            else
            {
                // Example: at grade 12 ratio is 300, so every seventh hit is computed at 300
                // percent.
                damage = DamageCalc(me, enemy, -1, ratio);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Grows 5 per grade through grade 5, then 10, then 20 per grade from grade 7, and 30
            // or 40 near the top, reaching 700 at grade 30.
            switch (info.grade)
            {
                case 1: ratio = 150; break;
                case 2: ratio = 155; break;
                case 3: ratio = 160; break;
                case 4: ratio = 165; break;
                case 5: ratio = 170; break;
                case 6: ratio = 180; break;
                case 7: ratio = 200; break;
                case 8: ratio = 220; break;
                case 9: ratio = 240; break;
                case 10: ratio = 260; break;
                case 11: ratio = 280; break;
                case 12: ratio = 300; break;
                case 13: ratio = 320; break;
                case 14: ratio = 340; break;
                case 15: ratio = 360; break;
                case 16: ratio = 380; break;
                case 17: ratio = 400; break;
                case 18: ratio = 420; break;
                case 19: ratio = 440; break;
                case 20: ratio = 460; break;
                case 21: ratio = 480; break;
                case 22: ratio = 500; break;
                case 23: ratio = 520; break;
                case 24: ratio = 540; break;
                case 25: ratio = 560; break;
                case 26: ratio = 580; break;
                case 27: ratio = 600; break;
                case 28: ratio = 630; break;
                case 29: ratio = 660; break;
                case 30: ratio = 700; break;
            }
        }
    }
}
