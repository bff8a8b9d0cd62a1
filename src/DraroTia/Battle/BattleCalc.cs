/*
 * Computes two kinds of combat numbers. Normal-attack damage comes from attack and defence, with a
 * random spread and the attacker's damageadd percent. Combo-skill trigger chances are read from
 * skill config and capped at 10000. Battle.HeroAction calls ADamageCalc, and the damageadd it
 * reads is set by Battle's level suppression.
 */
using Game.Config;
using DraroTia.Battle;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace DraroTia.Battle
{
    /// <summary>
    /// 文件描述: 战斗计算模块
    /// </summary>

    public static class BattleCalc
    {
        /// <summary>
        /// 伤害计算
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="defender"></param>
        /// <returns></returns>
        public static int ADamageCalc(BattleHeroData attacker, BattleHeroData defender, IBattle ibat)
        {
            var attack = attacker.GetAttrib(ibat, "attack");
            var defence = defender.GetAttrib(ibat, "defence");
            // The base is half of attack minus 30% of defence, then spread, then damageadd,
            // floored at 1 and rounded. Example: attack 1000 and defence 500 give 350; a spread of
            // 100 keeps 350; damageadd 50 makes 525. A negative base, e.g. attack 100 and defence
            // 500, ends at 1.
            float val = (attack * 0.5f - defence * 0.3f);
            val = DamageAdjust(val);
            val = DamagePress(attacker, val); ;
            val = Math.Max(1f, val);
            //四舍五入取整
            return (int)Math.Round(val);
        }

        //伤害值-浮动浮点
        public static float DamageAdjust(float val)
        {
            // Scales the value by a percent drawn from Swift.RandomUtil.RandomRange(95, 106).
            int delta = Swift.RandomUtil.Instance.RandomRange(95, 106);
            return val * delta / 100f;
        }

        //伤害加成-浮点
        public static float DamagePress(BattleHeroData attacker, float val)
        {
            // damageadd is a percent: −60 keeps 40% of the value and 250 makes it 3.5 times; at
            // −100 or below the result is floored at 1.
            val = val * (100 + attacker.damageadd) / 100f;
            return Math.Max(1f, val);
        }

        //伤害加成-整数
        public static int DamagePress_Int(BattleHeroData attacker, float val)
        {
            // Same as DamagePress, but rounds to an int.
            val = val * (100 + attacker.damageadd) / 100f;
            return (int)Math.Round(Math.Max(1f, val));
        }

        /// <summary>
        /// 计算技能的概率
        /// skill_gid 是 technique_01
        /// </summary>
        /// <param name="skgid_1"></param>
        /// <param name="skgid_2"></param>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static int CalcSkillProb_Gid(int skgid_1, int skgid_2, float ratio = 1f)
        {
            // Group ids are mapped to their level-1 skill ids before the chance is computed.
            int skillid_1 = ConfigHelper.GetSkillID(skgid_1, 1);
            int skillid_2 = ConfigHelper.GetSkillID(skgid_2, 1);//技能都是只取1级的，这里需要快速处理

            return CalcSkillProb(skillid_1, skillid_2, ratio);
        }

        /// <summary>
        /// 计算技能概率
        /// </summary>
        /// <param name="skillid_1"></param>
        /// <param name="skillid_2"></param>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static int CalcSkillProb(int skillid_1, int skillid_2, float ratio = 1f)
        {
            //概率
            int prob = 0;
            // If either id is not positive, the result is 0. When the first skill's combo type is
            // SUCCESS, its own combo_update_effect is used; any other type falls through to the
            // second skill's combo_update_type. ratio is applied only in the SKILLCFG and
            // KICKEEPROB cases, and the result is capped at 10000 but not floored.
            if (skillid_1 > 0 && skillid_2 > 0)
            {
                SkillInfo sinfo_1 = ConfigMgr.Instance.GetSkillInfo(skillid_1);
                SkillInfo sinfo_2 = ConfigMgr.Instance.GetSkillInfo(skillid_2);
                if (sinfo_1.combo_update_type == (int)ECombUpdType.SUCCESS)
                {
                    //固定概率处理，先不除10000，都是10000
                    prob = sinfo_1.combo_update_effect;
                }
                else
                {
                    //异常技能处理
                    switch (sinfo_2.combo_update_type)
                    {
                        case (int)ECombUpdType.SKILLCFG://跟随主技能
                            prob = ConfigHelper.GetSkillProb(sinfo_1.vitality, sinfo_2.vitality);
                            if (ratio != 1f)
                            {
                                prob = (int)Math.Round(prob * ratio);
                            }
                            break;
                        case (int)ECombUpdType.KICKERPROB://读取特殊值
                            prob = sinfo_2.combo_update_effect;
                            break;
                        case (int)ECombUpdType.KICKEEPROB: //读取技能配置表
                            prob = ConfigHelper.GetSkillProb(sinfo_1.vitality, sinfo_2.vitality);
                            if (ratio != 1f)
                            {
                                prob = (int)Math.Round(prob * ratio);
                            }
                            break;
                        case (int)ECombUpdType.KICKEEPROBX:
                            // Scales the table chance by combo_update_effect out of 10000, e.g.
                            // 6000 × 5000 / 10000 = 3000.
                            prob = (int)Math.Round(ConfigHelper.GetSkillProb(sinfo_1.vitality, sinfo_2.vitality) * sinfo_2.combo_update_effect / 10000f);
                            break;
                        default:
                            break;
                    }
                }
            }

            //控制幅度
            return Math.Min(prob, 10000);
        }
    }
}
