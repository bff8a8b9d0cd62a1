/*
 * Checks how many rounds the BaoliHuti buff has left on the caster, through GetBuffTimes, and when
 * it is 7 or more hits with the grade-scaled percentage; otherwise it makes a default hit. The
 * buff is read from the caster, not the enemy.
 */
namespace DraroTia.Battle
{
    /// <summary>
    /// [死神手套]
    /// 
    /// 自身暴力护体BUFF回合数达到7回合时，造成x%的伤害
    /// </summary>
    public class SkillGp26 : BattleSkill
    {
        /// <summary>
        /// Whole damage percentage for the boosted hit, not a bonus added to 100; grades outside 1
        /// to 25 keep the previous value.
        /// </summary>
        int ratio;

        public SkillGp26(int sid) : base(sid)
        {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();

            int damage = 0;
            // A count of exactly 7 qualifies; 6 or fewer falls back to the default hit.
            if (Ibat.GetBuffTimes(me, BuffID.BaoliHuti) >= 7)
            {
                // Example: at grade 20 ratio is 500, so the boosted hit is computed at 500
                // percent.
                damage = DamageCalc(me, enemy, -1, ratio);
            }
            else
            {
                damage = DamageCalc(me, enemy);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        void SetParams()
        {
            // Goes up 10 per grade from 300 to 480 at grade 19, then 20 per grade to 600 at grade
            // 25.
            switch (info.grade)
            {
                case 1: ratio = 300; break;
                case 2: ratio = 310; break;
                case 3: ratio = 320; break;
                case 4: ratio = 330; break;
                case 5: ratio = 340; break;
                case 6: ratio = 350; break;
                case 7: ratio = 360; break;
                case 8: ratio = 370; break;
                case 9: ratio = 380; break;
                case 10: ratio = 390; break;
                case 11: ratio = 400; break;
                case 12: ratio = 410; break;
                case 13: ratio = 420; break;
                case 14: ratio = 430; break;
                case 15: ratio = 440; break;
                case 16: ratio = 450; break;
                case 17: ratio = 460; break;
                case 18: ratio = 470; break;
                case 19: ratio = 480; break;
                case 20: ratio = 500; break;
                case 21: ratio = 520; break;
                case 22: ratio = 540; break;
                case 23: ratio = 560; break;
                case 24: ratio = 580; break;
                case 25: ratio = 600; break;
            }
        }
    }
}
