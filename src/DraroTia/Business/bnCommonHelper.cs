/*
 * Read-only queries and formulas over a player's data and the game config tables: they read the
 * PlayerData managers and profiles together with ConfigMgr and ConfigHelper records, and return
 * lists, flags, counts, scores, levels, prices and progress values without changing the player.
 * The force-score variants for heroes, config heroes and NPCs share one weighting: attack ×3,
 * defend ×2, hp and neili ×0.25, the hit, block, dodge and critical stats ×0.1, and the rest ×1.
 * Config-based hero stats are always init + grow × the grade's grow_ratio. The map-progress
 * methods read Profile.Sections and Profile.Cells, where a cell value of 0 counts as passed and a
 * section value of 1 counts as having nothing passed. The only mutable shared state is the pair of
 * refresh-price tables, which are built on the first CalcShopRefreshPrice call.
 */
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DraroTia.Battle;

namespace DraroTia.Business
{
    /// <summary>
    /// 商业逻辑通用处理类合集
    /// 本类方法是给策划和业务上使用，请使用业务的术语而不是新定义名称
    /// </summary>
    public static class bnCommonHelper
    {
        /// <summary>
        /// 获取英雄身上装备的技能ID（低级逻辑）
        /// </summary>
        public static List<int> GetHeroSkillGidList(PlayerData player, Hero hero)
        {
            // Each of the hero's three slot tokens S1, S2 and S3 is resolved through the skill
            // manager, and an empty or unknown slot is skipped. The result therefore holds 0 to 3
            // group ids and does not keep slot positions: a hero with only S2 filled gives a
            // one-element list.
            List<int> listGid = new List<int>();
            Skill skill;
            skill = (Skill)player.SkillMgr.Query(hero.S1);
            if (skill != null)
            {
                listGid.Add(skill.gid);
            }
            skill = (Skill)player.SkillMgr.Query(hero.S2);
            if (skill != null)
            {
                listGid.Add(skill.gid);
            }
            skill = (Skill)player.SkillMgr.Query(hero.S3);
            if (skill != null)
            {
                listGid.Add(skill.gid);
            }
            return listGid;
        }

        /// <summary>
        /// 获取英雄身上装备的技能ID
        /// </summary>
        public static List<int> GetHeroSkillLst(PlayerData player)
        {
            // Unlike GetHeroSkillGidList, this takes the player's current hero from HeroMgr and
            // collects GetSkillID(0) rather than the group id. Empty slots are dropped, so the
            // index in the list is not the slot number.
            var hero = player.HeroMgr.GetHero();
            List<int> skills = new List<int>();
            Skill skill;
            skill = (Skill)player.SkillMgr.Query(hero.S1);
            if (skill != null)
            {
                skills.Add(skill.GetSkillID(0));
            }
            skill = (Skill)player.SkillMgr.Query(hero.S2);
            if (skill != null)
            {
                skills.Add(skill.GetSkillID(0));
            }
            skill = (Skill)player.SkillMgr.Query(hero.S3);
            if (skill != null)
            {
                skills.Add(skill.GetSkillID(0));
            }
            return skills;
        }

        /// <summary>
        /// 获取英雄穿戴的装备列表
        /// </summary>
        public static List<Stuff> GetHeroEquipLst(PlayerData player)
        {
            // This scans the whole inventory, not one hero's slots. Any stuff flagged Used is
            // included, so the result is every item currently worn.
            List<Stuff> result = new List<Stuff>();
            foreach (Stuff st in player.StuffMgr.Values)
            {
                if (st.Used == true)
                {
                    result.Add(st);
                }
            }
            return result;
        }

        /// <summary>
        /// 玩家是否拥有某个技能
        /// </summary>
        public static bool HasSkill(PlayerData player, int gid)
        {
            // Skills flagged priv are skipped. A gid that the player holds only as a priv skill
            // therefore reports false.
            foreach (Skill skill in player.SkillMgr.Values)
            {
                if (skill.priv)
                {
                    continue;
                }
                if (skill.gid == gid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 玩家是否拥有某个公告
        /// </summary>
        public static bool HasNotice(PlayerData player, int nid)
        {
            // This is a linear scan over the notice values; it returns true on the first entry
            // with a matching id, and false for an empty notice set.
            foreach (NoticeData item in player.Notice.Values)
            {
                if (item.id == nid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 强度计算（英雄）
        /// </summary>
        public static int ForceScoreCalc(Hero hero)
        {
            // Live hero stats are weighted and summed, then rounded to int. For example, HP 1000,
            // Attack 100 and Defend 50 with all other stats 0 gives 250 + 300 + 100 = 650.
            return (int)System.Math.Round(hero.HP * 0.25f +
                hero.Attack * 1f * 3f +
                hero.Defend * 1f * 2f +
                hero.Agi * 1f * 1f +
                hero.Str * 1f * 1f +
                hero.Mag * 1f * 1f +
                hero.Weapon_resistance * 1f * 1f +
                hero.Surgery_resistance * 1f * 1f +
                hero.Magic_resistance * 1f * 1f +
                hero.Hit * 0.1f * 1f +
                hero.Block * 0.1f * 1f +
                hero.Dodge * 0.1f * 1f +
                hero.Critical * 0.1f * 1f +
                hero.CriticalProtect * 0.1f * 1f +
                hero.Quick * 1f * 1f +
                hero.Neili * 0.25f * 1f);
        }
        /// <summary>
        /// This uses the player's current hero and scores 0 when HeroMgr has none.
        /// </summary>
        public static int ForceScoreCalc(PlayerData player)
        {
            Hero hero = player.HeroMgr.GetHero();
            if (hero != null)
                return ForceScoreCalc(hero);
            return 0;
        }

        /// <summary>
        /// 强度计算（天赋英雄）
        /// </summary>
        public static int ForceScoreCalc(int gid, int rank, int level)
        {
            // Each stat is init + grow × grow_ratio for the given level's grade. Only attack,
            // defend, hp, agi, str and mag take part, with the same weights as the live-hero
            // formula. For example, attack_init 10, attack_grow 2 and grow_ratio 5 give a stat of
            // 20 and add 60.
            HeroInfo hInfo = ConfigHelper.GetHeroInfo(gid, rank);
            HeroGradeInfo grade = ConfigMgr.Instance.GetHeroGradeInfo(level);
            return (int)System.Math.Round(0 +
                (hInfo.attack_init + hInfo.attack_grow * grade.grow_ratio) * 3f +
                (hInfo.defend_init + hInfo.defend_grow * grade.grow_ratio) * 2f +
                (hInfo.hp_init + hInfo.hp_grow * grade.grow_ratio) * 0.25f +
                (hInfo.agi_init + hInfo.agi_grow * grade.grow_ratio) * 1f +
                (hInfo.str_init + hInfo.str_grow * grade.grow_ratio) * 1f +
                (hInfo.mag_init + hInfo.mag_grow * grade.grow_ratio) * 1f);
        }

        /// <summary>
        /// 品阶1级战力（用于不同品阶战力相减）
        /// </summary>
        /// <returns></returns>
        public static int ForceScoreDeltaCalc(HeroInfo info, int level)
        {
            // The grade for the given level and the grade for the next level are both looked up so
            // that their grow_ratio gap can scale the score.
            var curr = ConfigMgr.Instance.GetHeroGradeInfo(level);
            var next = ConfigMgr.Instance.GetHeroGradeInfo(level + 1);
            // This is the weighted sum of the grow values only, which is the score gained per unit
            // of grow_ratio.
            float score = info.attack_grow * 3f + info.defend_grow * 2f + info.hp_grow * 0.25f + info.agi_grow * 1f + info.str_grow * 1f + info.mag_grow * 1f;
            // When both grades exist, the per-unit score is scaled by the ratio gap. For example,
            // attack_grow 2 with the other grows at 0 gives 6, and a gap of 0.5 gives 3. If either
            // grade is missing, the unscaled sum is returned.
            if (curr != null && next != null)
            {
                score *= (next.grow_ratio - curr.grow_ratio);
            }
            return (int)System.Math.Round(score);
        }

        /// <summary>
        /// 强度计算（npc）
        /// </summary>
        public static int ForceScoreCalc(NpcInfo npc)
        {
            // The NPC is scored through its fight_id record, using the same weights as the
            // live-hero formula; ctc and ctcp take the place of Critical and CriticalProtect.
            FightInfo info = ConfigMgr.Instance.GetFightInfo(npc.fight_id);
            return (int)System.Math.Round(info.hp * 0.25f
                + info.attack * 1f * 3f
                + info.defend * 1f * 2f
                + info.agi * 1f * 1f
                + info.str * 1f * 1f
                + info.mag * 1f * 1f
                + info.weapon_resistance * 1f * 1f
                + info.surgery_resistance * 1f * 1f
                + info.magic_resistance * 1f * 1f
                + info.hit * 0.1f * 1f
                + info.block * 0.1f * 1f
                + info.dodge * 0.1f * 1f
                + info.ctc * 0.1f * 1f
                + info.ctcp * 0.1f * 1f
                + info.quick * 1f * 1f
                + info.neili * 0.25f * 1f);
        }

        /// <summary>
        /// 强度计算（高级防具） 
        /// </summary>
        public static int ForceScoreCalc_Equip(int eid)
        {
            // Any item whose type is not Equip scores 0. An equipment item takes its precomputed
            // score from the EquipPropInfo record linked by relation.
            ItemInfo stInfo = ConfigMgr.Instance.GetItemInfo(eid);
            if (stInfo.type != ItemTypeDefine.Equip)
            {
                return 0;
            }
            var prop = ConfigMgr.Instance.GetEquipPropInfo(stInfo.relation);
            return prop.score;
        }

        /// <summary>
        /// 突破前后属性对比计算
        /// </summary>
        public static Dictionary<string, int[]> PropChangeAfterUpgrade(Hero hero)
        {
            // Each entry maps a display key to a pair of {before, after} values. Here "before" is
            // the previous quality (Quality - 1) and "after" is the hero's current Quality, so
            // this describes an upgrade that has already happened.
            Dictionary<string, int[]> rlt = new Dictionary<string, int[]>();
            int q = hero.Quality;
            int nextq = q - 1;
            // The rank records supply 上限 from grade_limit and 气海 from skill_grade. The other keys
            // are recomputed from the hero config for the hero's group and current level.
            RankInfo beforeInfo = (ConfigMgr.Instance.GetRankInfo(nextq));
            RankInfo afterInfo = (ConfigMgr.Instance.GetRankInfo(q));
            /*配比
             *            战力
             *            上限 
             *            气海
             *            气血
             *            攻击
             *            防御
             *            兵器
             *            外功
             *            内功
            */
            rlt.Add("战力", new int[] { ForceScoreCalc(hero.hInfo.group, nextq, hero.Level), ForceScoreCalc(hero.hInfo.group, q, hero.Level) });
            rlt.Add("上限", new int[] { beforeInfo.grade_limit, afterInfo.grade_limit });
            rlt.Add("气海", new int[] { beforeInfo.skill_grade, afterInfo.skill_grade });
            rlt.Add("气血", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "气血", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "气血", hero.Level) });
            rlt.Add("攻击", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "攻击", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "攻击", hero.Level) });
            rlt.Add("防御", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "防御", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "防御", hero.Level) });
            rlt.Add("兵器", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "兵器", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "兵器", hero.Level) });
            rlt.Add("外功", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "外功", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "外功", hero.Level) });
            rlt.Add("内功", new int[] { GetHeroPropValue(hero.hInfo.group, nextq, "内功", hero.Level),
                GetHeroPropValue(hero.hInfo.group, q, "内功", hero.Level) });
            return rlt;
        }

        /// <summary>
        /// 突破后前后属性对比计算
        /// </summary>
        public static Dictionary<string, int[]> PropChangeBeforeUpgrade(Hero hero)
        {
            // This mirrors PropChangeAfterUpgrade but compares the current Quality with Quality +
            // 1, which previews the next upgrade. The keys are inserted in a different order from
            // the other method, which matters to a caller that enumerates the dictionary.
            Dictionary<string, int[]> rlt = new Dictionary<string, int[]>();
            int q = hero.Quality;
            int nextq = q + 1;
            RankInfo beforeInfo = (ConfigMgr.Instance.GetRankInfo(q));
            RankInfo afterInfo = (ConfigMgr.Instance.GetRankInfo(nextq));
            /*配比
             *            战力
             *            上限 
             *            气海
             *            气血
             *            攻击
             *            防御
             *            兵器
             *            外功
             *            内功
            */
            rlt.Add("战力", new int[] { ForceScoreCalc(hero.hInfo.group, q, hero.Level), ForceScoreCalc(hero.hInfo.group, nextq, hero.Level) });
            rlt.Add("上限", new int[] { beforeInfo.grade_limit, afterInfo.grade_limit });
            rlt.Add("气血", new int[] { GetHeroPropValue(hero.hInfo.group, q, "气血", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "气血", hero.Level) });
            rlt.Add("攻击", new int[] { GetHeroPropValue(hero.hInfo.group, q, "攻击", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "攻击", hero.Level) });
            rlt.Add("防御", new int[] { GetHeroPropValue(hero.hInfo.group, q, "防御", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "防御", hero.Level) });
            rlt.Add("气海", new int[] { beforeInfo.skill_grade, afterInfo.skill_grade });
            rlt.Add("兵器", new int[] { GetHeroPropValue(hero.hInfo.group, q, "兵器", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "兵器", hero.Level) });
            rlt.Add("外功", new int[] { GetHeroPropValue(hero.hInfo.group, q, "外功", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "外功", hero.Level) });
            rlt.Add("内功", new int[] { GetHeroPropValue(hero.hInfo.group, q, "内功", hero.Level),
                GetHeroPropValue(hero.hInfo.group, nextq, "内功", hero.Level) });
            return rlt;
        }

        /// <summary>
        /// The absolute value makes the argument order of the two ranks irrelevant. For example, 攻击
        /// values of 120 at rank1 and 150 at rank2 give 30 either way.
        /// </summary>
        public static int HeroRankDeltaPropCalc(int gid, int rank1, int rank2, string prop, int level)
        {
            return System.Math.Abs(GetHeroPropValue(gid, rank1, prop, level) - GetHeroPropValue(gid, rank2, prop, level));
        }

        /// <summary>
        /// 获取天赋英雄指定属性值
        /// </summary>
        public static int GetHeroPropValue(int gid, int rank, string prop, int level)
        {
            // An unknown gid/rank pair returns 0 before any property lookup takes place.
            HeroInfo info = ConfigHelper.GetHeroInfo(gid, rank);
            HeroGradeInfo grade = ConfigMgr.Instance.GetHeroGradeInfo(level);
            if (info == null)
            {
                return 0;
            }
            float rlt = 0;
            // Each display key maps to one init/grow pair: 气血 uses hp, 攻击 uses attack, 防御 uses
            // defend, 兵器 uses agi, 外功 uses str and 内功 uses mag. 战力 delegates to the config-based
            // force score. Any other key leaves rlt at 0.
            switch (prop)
            {
                case "战力":
                    {
                        rlt = ForceScoreCalc(gid, rank, level);
                        break;
                    }
                case "气血":
                    {
                        rlt = info.hp_init + info.hp_grow * grade.grow_ratio;
                        break;
                    }
                case "攻击":
                    {
                        rlt = info.attack_init + info.attack_grow * grade.grow_ratio;
                        break;
                    }
                case "防御":
                    {
                        rlt = info.defend_init + info.defend_grow * grade.grow_ratio;
                        break;
                    }
                case "兵器":
                    {
                        rlt = info.agi_init + info.agi_grow * grade.grow_ratio;
                        break;
                    }
                case "外功":
                    {
                        rlt = info.str_init + info.str_grow * grade.grow_ratio;
                        break;
                    }
                case "内功":
                    {
                        rlt = info.mag_init + info.mag_grow * grade.grow_ratio;
                        break;
                    }
            }
            // The result is rounded half to even by Math.Round, so 12.5 becomes 12 and 13.5
            // becomes 14.
            return (int)System.Math.Round(rlt);
        }

        /// <summary>
        /// 英雄等级计算
        /// @param exp 武技点总量
        /// @out left 剩余武技点
        /// @return 英雄等级
        /// </summary>
        public static int EquipLevelCalc(int rank, int level_id, int exp, out int left)
        {
            // left defaults to the full exp, so an empty table returns level 0 with nothing
            // consumed.
            left = exp;
            List<EquipEnhanceInfo> lst = new List<EquipEnhanceInfo>();
            // Only the enhance rows for this rank and level_id are kept. They are sorted by grade
            // so that each row's required cost is paid in order.
            foreach (var enhance in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
            {
                if (enhance.rank == rank && enhance.level_id == level_id)
                {
                    lst.Add(enhance);
                }
            }
            if (lst.Count == 0)
            {
                return 0;
            }
            lst.Sort((EquipEnhanceInfo a, EquipEnhanceInfo b) => a.grade.CompareTo(b.grade));
            // Costs are subtracted grade by grade until one cannot be paid. For example, with
            // requirements 10, 20 and 30 for grades 1 to 3, exp 35 pays 10 and then 20, stops at
            // 30 with 5 left, and returns grade 2.
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].required <= exp)
                {
                    exp -= lst[i].required;
                }
                else
                {
                    left = exp;
                    return lst[i].grade - 1;
                }
            }
            // When every grade is paid, the top grade is returned with the leftover. For example,
            // exp 60 against the costs above returns 3 with left 0.
            left = exp;
            return lst[lst.Count - 1].grade;
        }

        /// <summary>
        /// 门派等级计算
        /// </summary>
        public static int SectLevelCalc(int exp, out int left)
        {
            // Grades are walked in the order the config dictionary yields them. Each step
            // subtracts cost_sect_exp while it is below the remaining exp. For example, costs 10
            // and 20 for grades 1 and 2 with exp 15 leave 5 and return 1.
            left = exp;
            List<SectGradeInfo> lst = ConfigMgr.Instance.GetSectGradeInfos().Values.ToList();
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].cost_sect_exp < exp)
                {
                    exp -= lst[i].cost_sect_exp;
                }
                else
                {
                    left = exp;
                    return lst[i].grade - 1;
                }
            }
            left = exp;
            return lst[lst.Count - 1].grade;
        }

        /// <summary>
        /// 玩家出战装备对角色装备加成
        /// </summary>
        public static DeltaData HeroEquipAddCalc(string prop, Hero hero)
        {
            // A null hero yields DeltaData.Empty instead of throwing.
            if (hero == null)
            {
                return DeltaData.Empty;
            }
            DeltaData hp = DeltaData.Empty;
            PlayerData player = hero.GetOwner<PlayerData>();
            // Each non-empty equip slot token is resolved through the owner's StuffMgr, and its
            // bonus for the property is added with DeltaData's + operator.
            foreach (string eid in hero.Equip.Values)
            {
                if (string.IsNullOrEmpty(eid))
                {
                    continue;
                }
                hp += EquipAddCalc((Stuff)player.StuffMgr.Query(eid), prop);
            }
            return hp;
        }

        /// <summary>
        /// 玩家出战装备对角色指定属性加成
        /// </summary>
        public static DeltaData EquipAddCalc(Stuff st, string prop)
        {
            // A null stuff returns DeltaData.Empty unchanged.
            DeltaData dtHp = DeltaData.Empty;
            if (st != null)
            {
                EquipPropInfo eInfo = ConfigMgr.Instance.GetEquipPropInfo(st.stInfo.relation);

                int plus = 0;
                int ratio = 0;
                // The property keys are lowercase English names, which are separate from the
                // Chinese display keys used by GetHeroPropValue. Any key not listed leaves both
                // plus and ratio at 0. quick has a flat bonus only.
                switch (prop)
                {
                    case "hp":
                        plus = eInfo.add_hp;
                        ratio = eInfo.add_hp_percent;
                        break;
                    case "attack":
                        plus = eInfo.add_attack;
                        ratio = eInfo.add_attack_percent;
                        break;
                    case "defence":
                        plus = eInfo.add_defend;
                        ratio = eInfo.add_defend_percent;
                        break;
                    case "str":
                        plus = eInfo.add_str;
                        ratio = eInfo.add_str_percent;
                        break;
                    case "agi":
                        plus = eInfo.add_agi;
                        ratio = eInfo.add_agi_percent;
                        break;
                    case "mag":
                        plus = eInfo.add_mag;
                        ratio = eInfo.add_mag_percent;
                        break;
                    case "quick":
                        plus = eInfo.quick;
                        ratio = 0;
                        break;
                }

                // The enhance ratio is a percentage looked up from the item id and its enhance
                // Level, and it scales both the flat and the percent bonus.
                float ratEnhance = ConfigHelper.GetEquipEnhanceRatio(st.id, st.Level);

                // For example, add_attack 50 with a ratEnhance of 20 gives round(50 × 120 / 100) =
                // 60.
                dtHp.Plus = (int)System.Math.Round(plus * (100f + ratEnhance) / (100f));
                dtHp.Ratio = (int)System.Math.Round(ratio * (100f + ratEnhance) / (100f));
            }
            return dtHp;
        }

        /// <summary>
        /// 背包中是否存在可用于英雄替换的装备
        /// </summary>
        public static bool HasFreeEquipForHero(PlayerData player, int subtype)
        {
            // This is true as soon as any unworn Equip item of the requested sub_type exists in
            // the inventory.
            foreach (Stuff item in player.StuffMgr.Values)
            {
                if (item.Used == false
                    && item.stInfo.type == ItemTypeDefine.Equip
                    && item.stInfo.sub_type == subtype)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 是否存在比原装备战力更高的装备
        /// </summary>
        public static bool HasBetterEquipForHero(PlayerData player, int subtype, int oldforce)
        {
            // The candidate must be unworn, of type Equip and of the same sub_type, and its config
            // score must be strictly greater than oldforce; an equal score does not count.
            foreach (Stuff item in player.StuffMgr.Values)
            {
                if (item.Used == false
                    && item.stInfo.type == ItemTypeDefine.Equip
                    && item.stInfo.sub_type == subtype
                    && bnCommonHelper.ForceScoreCalc_Equip(item.id) > oldforce)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 是否存在用于装备强化的材料
        /// </summary>
        public static bool HasEnhanceMat(PlayerData player)
        {
            // Either of the two listed item ids, or any unworn Equip item, counts as enhancement
            // material.
            foreach (Stuff item in player.StuffMgr.Values)
            {
                if (item.id == 7 || item.id == 8)
                {
                    return true;
                }
                if (item.stInfo.type == ItemTypeDefine.Equip && !item.Used)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否存在可用于替换技能的秘籍
        /// </summary>
        public static bool HasFreeSkillForHero(PlayerData player, Hero hero)
        {
            // If all three hero slots already hold a skill, nothing can fill an empty slot, so the
            // method answers false without scanning.
            if(hero.HasSkill(1) && hero.HasSkill(2) && hero.HasSkill(3))
            {
                return false;
            }
            // The gids already on the hero are excluded so that a skill is not suggested for the
            // slot it already occupies.
            List<int> ownSkGidList = bnCommonHelper.GetHeroSkillGidList(player, hero);
            foreach (Skill item in player.SkillMgr.Values)
            {
                //公共技能不在技能队列里，不应该拿来做技能替换提示
                if (item.priv)
                {
                    continue;
                }
                if (!item.Used && !ownSkGidList.Contains(item.gid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否存在比指定技能品质更高的技能
        /// </summary>
        public static bool HasBetterSkill(PlayerData player, Hero hero, int skid)
        {
            // The threshold is the rank of the given skill's config record, and a candidate needs
            // a strictly higher rank from its GetInfo(0) record.
            int rank = ConfigMgr.Instance.GetSkillInfo(skid).rank;
            List<int> ownSkGidList = bnCommonHelper.GetHeroSkillGidList(player, hero);
            foreach (Skill item in player.SkillMgr.Values)
            {
                //公共技能不在技能队列里，不应该拿来做技能替换提示
                if (item.priv)
                {
                    continue;
                }
                if (!item.Used && !ownSkGidList.Contains(item.gid) && item.GetInfo(0).rank > rank)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The out values are filled for display even when the check fails: rCnt and the categories
        /// are set before the first rule is tested, and prob2 and prob3 are set before the
        /// rank-count rule.
        /// </summary>
        public static bool CheckTrial(TrialInfo info, int[] skills,
            out int rCnt, out int prob2, out int prob3, out List<int> catLst)
        {
            rCnt = 0;
            prob2 = 0;
            prob3 = 0;
            catLst = new List<int>();
            if (info == null)
                return false;
            // Exactly three skill slots are required, because the probabilities read indices 0, 1
            // and 2.
            if (skills == null || skills.Length != 3)
                return false;
            for (int i = 0; i < skills.Length; i++)
            {
                // A zero entry is an empty slot. It adds no category and no rank count, but it is
                // still passed to the probability calculation.
                if (skills[i] != 0)
                {
                    SkillInfo skInfo = ConfigHelper.GetSkillGroupInfo(skills[i]);
                    catLst.Add(skInfo.category);
                    // A slot counts toward rCnt when its skill rank maps, through the rank table,
                    // to the trial's require_rank.
                    if (ConfigMgr.Instance.GetRankInfo(skInfo.rank).rank == info.require_rank)
                    {
                        rCnt++;
                    }
                }
            }
            // The probability for the second skill comes from the pair of slots 0 and 1 with
            // factor 1. The probability for the third skill comes from slots 1 and 2 with factor
            // 0.8.
            prob2 = BattleCalc.CalcSkillProb_Gid(skills[0], skills[1], 1f);
            prob3 = BattleCalc.CalcSkillProb_Gid(skills[1], skills[2], 0.8f);
            if (rCnt < info.require_rank_num)
            {
                return false;
            }
            // The categories are matched as a multiset on a copy, so that catLst itself stays
            // intact for the caller. Each required category consumes one matching skill. For
            // example, required [2, 2] against skills [2, 5, 7] removes the first 2, then finds no
            // second one and fails.
            List<int> lst = new List<int>(catLst);
            for (int i = 0; i < info.Categories.Count; i++)
            {
                if (lst.Contains(info.Categories[i]))
                {
                    lst.Remove(info.Categories[i]);
                }
                else
                {
                    return false;
                }
            }
            // The probability thresholds are checked last, after the rank-count and category
            // rules.
            if (prob2 < info.require_probability_2)
            {
                return false;
            }
            if (prob3 < info.require_probability_3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否可以读设计
        /// </summary>
        public static bool CanReadSlogan(int rank)
        {
            // Ranks from 6 upward qualify.
            return rank >= 6;
        }

        /// <summary>
        /// 判断每日签到是否有可领取项
        /// </summary>
        public static bool HasSignReward(PlayerData player)
        {
            // Days 1 to 7 are checked. Day i is reachable once the whole days since RegisterTime,
            // plus 1, reach i. Day i is claimed when bit i of Sign is set; bit 0 is not read. For
            // example, a player registered today can only have day 1 open, and that day is
            // unclaimed while (Sign & 2) == 0.
            for (int i = 1; i <= 7; i++)
            {
                //天数达
                DateTime now = TimeUtil.GetTodayDate();
                if (TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(player.Profile.RegisterTime), now) + 1 >= i)
                {
                    if ((player.Profile.Sign & 1 << i) == 0)
                        return true;
                }
            }
            return false;
        }

        public static int GetStuffCount(PlayerData player, int id, bool includeUsed = false)
        {
            // The Count of every matching entry is summed. With includeUsed false, worn entries
            // are skipped, which makes this equal to GetUnusedStuffCount.
            int num = 0;
            foreach (Stuff item in player.StuffMgr.Values)
            {
                if (!includeUsed && item.Used)
                {
                    continue;
                }
                if (id == item.id)
                {
                    num += item.Count;
                }
            }
            return num;
        }

        public static int GetUnusedStuffCount(PlayerData player, int id)
        {
            // The Count of every entry with the given id that is not worn is summed.
            int num = 0;
            foreach (Stuff item in player.StuffMgr.Values)
            {
                if (id == item.id && item.Used == false)
                {
                    num += item.Count;
                }
            }
            return num;
        }

        /// <summary>
        /// The group is active only if no condition in it is in state NO. A group with no
        /// conditions is therefore active.
        /// </summary>
        public static bool IsCondGpActive(PlayerData player, int gpid = 0)//CondGroupEnum
        {
            List<CondInfo> cList = ConfigHelper.GetConditionsInGp(gpid);
            for (int i = 0; i < cList.Count; i++)
            {
                if (player.GrowProfile.GetCondState(cList[i].id) == CondStateDefine.NO)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsGongfaActive(int pid)
        {
            return pid > 0;
        }

        /// <summary>
        /// With an active point, the target stays on pid once the grade marks it full, and
        /// otherwise moves to pid + 1. With no active point (pid &lt;= 0), the target is the first
        /// point on the grade's floor.
        /// </summary>
        public static int GetNextGongfaPoint(int grade, int pid)
        {
            int tarpid = 0;
            if (IsGongfaActive(pid))
            {
                if (ConfigHelper.IsGongfaFull_grade(grade, pid))
                {
                    tarpid = pid;
                }
                else
                {
                    tarpid = pid + 1;
                }
            }
            else
            {
                tarpid = ConfigHelper.GetFirstPointOnFloor(grade);
            }
            return tarpid;
        }

        /// <summary>
        /// 根据技能GroupID获取公共技能，调来这边
        /// </summary>
        public static Skill GetPublicSkill(PlayerData player, int skgid)
        {
            Skill pubsk = null;
            // This returns the first non-priv skill whose group id matches, or null when none
            // does.
            foreach (Entity item in player.SkillMgr.Values)
            {
                pubsk = (Skill)item;
                if (!pubsk.priv && pubsk.gid == skgid)
                {
                    return pubsk;
                }
            }
            return null;
        }

        /// <summary>
        /// 获得英雄的公共技能
        /// @param herotoken 所在英雄
        /// </summary>
        public static Skill GetPublicSkill(PlayerData player, string herotoken)
        {
            // An unknown hero token gives null. Otherwise the lookup uses the hero config's
            // skill_1 as the group id.
            Hero hero = (Hero)player.HeroMgr.Query(herotoken);
            if (hero == null)
            {
                return null;
            }
            return GetPublicSkill(player, hero.hInfo.skill_1);
        }

        /// <summary>
        /// 是个扣钱位置，一次强化就是一次，不会改变，所以写成货币规则文件没啥提升……
        /// 计算普通强化英雄金钱消耗
        /// </summary>
        public static int CalcMoneyOnEnhance(int exp)
        {
            // Each exp point costs 10. For example, 35 exp costs 350.
            return exp * 10;
        }

        /// <summary>
        /// 计算挂机消耗道具
        /// </summary>
        public static int CalcAutoBattleCost(int times)
        {
            // Zero or negative times cost nothing. Any positive count costs exactly 1, regardless
            // of how many times.
            if (times <= 0)
            {
                return 0;
            }
            //每次战斗消耗1个大还丹
            return 1;
        }

        /// <summary>
        /// 计算课程钱财奖金
        /// </summary>
        public static int GetCourseReward(PlayerData player, CourseInfo cInfo)
        {
            int num = 0;
            //武学奖励
            if (cInfo.category == 7)
            {
                Skill sk = player.SkillMgr.GetSkill_gid(cInfo.para);
                if (sk != null)
                {
                    num = ConfigHelper.GetCourseReward(cInfo.id, sk.level);
                }
            }
            else
            {
                num = ConfigHelper.GetCourseReward(cInfo.id, 1);
            }
            return num;
        }

        /// <summary>
        /// This maps a neili level_id to a base refresh price. It is null until InitShopRePrice
        /// runs.
        /// </summary>
        private static Dictionary<int, int> dicRefreshPrice;

        /// <summary>
        /// 商店刷新费用
        /// </summary>
        public static int CalcShopRefreshPrice(PlayerData player)
        {
            // Both tables are built together on first use, so checking either one for null
            // triggers the same initialisation.
            if (dicRefreshPrice == null || dicRefreshPriceTimes == null)
            {
                InitShopRePrice();
            }
            // The price is keyed by the level_id of the player's current neili record. An unknown
            // neili id or a level_id missing from the table gives a price of 0.
            NeiliInfo ninfo = ConfigMgr.Instance.GetNeiliInfo(player.Profile.NeiliID);
            if (ninfo == null)
            {
                return 0;
            }
            if (!dicRefreshPrice.ContainsKey(ninfo.level_id))
            {
                return 0;
            }
            // The table price is multiplied by 20. For example, level_id 13 gives 750 × 20 =
            // 15000.
            return dicRefreshPrice[ninfo.level_id] * 20;
        }


        /// <summary>
        /// 名玉商店刷新价格
        /// </summary>
        public static int CalcGemShopRefreshPrice(PlayerData player)
        {
            // The price is looked up from today's gem-shop refresh count. For example, the fifth
            // refresh (count 4) costs 400. Counts above 9, or negative counts, fall through to 0.
            switch (player.StatisticProfile.GemShopRefreshTimes_Daily)
            {
                case 0: return 100;
                case 1: return 200;
                case 2: return 200;
                case 3: return 400;
                case 4: return 400;
                case 5: return 400;
                case 6: return 800;
                case 7: return 800;
                case 8: return 1200;
                case 9: return 2000;
            }
            return 0;
        }

        /// <summary>
        /// 技能是否可以学习
        /// </summary>
        public static bool CanSkillLearned(PlayerData player, int gid)
        {
            // The skill's floor must be in state 1 in GrowProfile.SkillFloors, and the player must
            // not already own the group.
            if (player.GrowProfile.GetSkillFloor(ConfigHelper.GetSkillFloor(gid)) != 1)
            {
                return false;
            }
            if (player.SkillMgr.GetSkill_gid(gid) != null)
            {
                return false;
            }
            SkillTreeInfo info = ConfigHelper.GetSkillTreeInfo(gid);
            if (info == null)
            {
                return false;
            }
            // The total count of the tree's item_id, with the flag true, must reach item_num. For
            // example, an item_num of 3 is met by a total of 3.
            return player.StuffMgr.GetStuffTotalCount(info.item_id, true) >= info.item_num;
        }

        /// <summary>
        /// 获取当前已开启的最高技能层
        /// </summary>
        public static int GetCurSkillFloor(PlayerData player)
        {
            int maxFloor = 0;
            int floor = 0;
            // Keys are floor numbers stored as strings, and value 1 marks an open floor. int.Parse
            // throws on a non-numeric key. With no open floor the result is 0.
            foreach (KeyValuePair<string, object> item in player.GrowProfile.SkillFloors)
            {
                floor = int.Parse(item.Key);
                if ((int)item.Value == 1 && floor > maxFloor)
                {
                    maxFloor = floor;
                }
            }
            return maxFloor;
        }

        /// <summary>
        /// 技能树是否全部开启
        /// </summary>
        public static bool IsSkTreeAllOpen(PlayerData player)
        {
            // Only a value of 0 counts as closed, so an empty floor table reports all open.
            foreach (KeyValuePair<string, object> item in player.GrowProfile.SkillFloors)
            {
                if ((int)item.Value == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取挂机产出
        /// </summary>
        public static Dictionary<int, float> GetAFKProduct(PlayerData player)
        {
            // The stored AFK amounts are divided by 10000 to give the output per id. For example,
            // a stored 25000 becomes 2.5.
            return new Dictionary<int, float>
            {
                { 3, player.GrowProfile.AFK_Money / 10000f },
                { 1, player.GrowProfile.AFK_Gem / 10000f },
                { 8, player.GrowProfile.AFK_DisbandCoin / 10000f },
                { 12, player.GrowProfile.AFK_GongfaPoint / 10000f },
                { 30, player.GrowProfile.AFK_Bread / 10000f }
            };
        }

        /// <summary>
        /// 是否新玩家
        /// </summary>
        public static bool IsNewPlayer(PlayerData player)
        {
            // A negative first entry in InitChoice marks a new player.
            return player.GrowProfile.InitChoice[0] < 0;
        }

        /// <summary>
        /// This is a second table, filled in the same InitShopRePrice call as dicRefreshPrice.
        /// </summary>
        private static Dictionary<int, int> dicRefreshPriceTimes;
        /// <summary>
        /// Both tables are created here. Calling this again would replace them with fresh instances
        /// of the same contents.
        /// </summary>
        private static void InitShopRePrice()
        {
            dicRefreshPrice = new Dictionary<int, int>();
            dicRefreshPrice.Add(1, 100);
            dicRefreshPrice.Add(11, 300);
            dicRefreshPrice.Add(12, 500);
            dicRefreshPrice.Add(13, 750);
            dicRefreshPrice.Add(14, 1000);
            dicRefreshPrice.Add(15, 1500);
            dicRefreshPrice.Add(16, 2500);
            dicRefreshPrice.Add(17, 3500);
            dicRefreshPrice.Add(18, 6500);
            dicRefreshPrice.Add(19, 8500);
            dicRefreshPrice.Add(20, 10500);
            dicRefreshPrice.Add(21, 13500);
            dicRefreshPrice.Add(22, 27000);
            dicRefreshPrice.Add(23, 40500);
            dicRefreshPrice.Add(24, 54000);
            dicRefreshPrice.Add(25, 72000);
            dicRefreshPrice.Add(26, 90000);
            dicRefreshPrice.Add(27, 120000);
            dicRefreshPrice.Add(28, 150000);
            dicRefreshPrice.Add(29, 180000);
            dicRefreshPrice.Add(30, 250000);
            dicRefreshPrice.Add(31, 300000);
            dicRefreshPrice.Add(32, 350000);
            dicRefreshPrice.Add(33, 500000);
            dicRefreshPrice.Add(34, 650000);
            dicRefreshPrice.Add(35, 800000);


            dicRefreshPriceTimes = new Dictionary<int, int>();
            dicRefreshPriceTimes.Add(1, 0);
            dicRefreshPriceTimes.Add(2, 1);
            dicRefreshPriceTimes.Add(3, 2);
            dicRefreshPriceTimes.Add(4, 6);
            dicRefreshPriceTimes.Add(5, 10);
            dicRefreshPriceTimes.Add(6, 16);
            dicRefreshPriceTimes.Add(7, 20);
            dicRefreshPriceTimes.Add(8, 40);
            dicRefreshPriceTimes.Add(9, 60);
            dicRefreshPriceTimes.Add(10, 100);
        }

        public static Dbase GetNoticeRewardLst(Dbase db)
        {

            // Each field is an '&'-separated list of ints, split into its own list. The lists are
            // stored under rT, rR and rC, and entries in the three lists correspond by position.
            List<int> rT = ConfigHelper.SplitToIntList(db.QueryString("reward_type"), '&');
            List<int> rR = ConfigHelper.SplitToIntList(db.QueryString("reward_result_id"), '&');
            List<int> rC = ConfigHelper.SplitToIntList(db.QueryString("reward_count"), '&');
            Dbase ret = new Dbase
            {
                { "rT", rT },
                { "rR", rR },
                { "rC", rC }
            };
            return ret;
        }

        /// <summary>
        /// 获取上次玩家征服的区域
        /// </summary>
        /// <param name="player">玩家</param>
        /// <returns>返回次玩家征服的区域</returns>
        public static int GetLastConqueringSection(PlayerData player)
        {
            List<MapSectionInfo> seclist = ConfigHelper.GetSectionListByChapter(player.Profile.Chapter);
            // The first candidate is the highest-id section in state 2 whose require the player's
            // NeiliID meets. Failing that, the result is the highest-id section in state 0, and -1
            // when neither exists.
            int currentSID = -1;

            int latestNoOwnSID = -1;
            foreach (var item in seclist)
            {
                if (player.Profile.Sections.QueryInt(item.id.ToString()) == 2 && player.Profile.NeiliID >= item.require)
                {
                    currentSID = System.Math.Max(currentSID, item.id);
                }
                if (player.Profile.Sections.QueryInt(item.id.ToString()) == 0)
                {
                    latestNoOwnSID = System.Math.Max(latestNoOwnSID, item.id);
                }
            }

            if (currentSID != -1)
            {
                return currentSID;
            }

            return latestNoOwnSID;
        }

        /// <summary>
        /// 在指定地区，获取下一个待挑战的关卡
        /// </summary>
        /// <param name="player"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static StageInfo GetNextStageInfoInCell(PlayerData player, int cid)
        {
            // This returns null when the cell has no recorded level. Otherwise it returns the
            // stage whose id follows the current level in the cell's config list. If the current
            // level is not in the list, IndexOf gives -1 and the first level is used.
            List<int> lvls = ConfigHelper.GetCellLevels(cid);

            int currLvl = player.Profile.Cells.QueryInt(cid.ToString());
            if (currLvl == 0)
            {
                return null;
            }
            int nextLvl = lvls[lvls.IndexOf(currLvl) + 1];//idx < count-1的情况
            return ConfigMgr.Instance.GetStageInfo(nextLvl);
        }

        /// <summary>
        /// 挂机的类型
        /// </summary>
        public static bool IsAFKBonus(int bonusType)
        {
            // Only the four listed bonus types count as AFK bonuses.
            if (bonusType == 32 || bonusType == 33 || bonusType == 34
                || bonusType == 31)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取玩家在当前章节中通过的关卡数
        /// </summary>
        public static int GetPlayerPassedCells(Dbase Sections, Dbase Cells)
        {
            // Sections in state 1 add nothing, and sections in state 0 add all of their cells. Any
            // other state adds only the cells whose Cells value is 0. For example, a state-0
            // section of 5 cells plus a state-2 section whose cells hold 0, 3 and 1 gives 6.
            int res = 0;
            int id;
            int val;
            foreach (KeyValuePair<string, object> item in Sections)
            {
                // A key that fails to parse leaves id at 0, and that section id is then looked up
                // like any other.
                int.TryParse(item.Key, out id);
                val = (int)item.Value;
                if (val == 1)
                {
                    continue;
                }
                List<MapGridInfo> cList = ConfigHelper.GetCellsListBySectID(id);
                if (cList.Count == 0)
                {
                    //...不应该走到这一步
                    continue;
                }
                if (val == 0)
                {
                    res += cList.Count;
                    continue;
                }
                foreach (MapGridInfo item2 in cList)
                {
                    if (Cells.QueryInt(item2.id.ToString()) == 0)
                    {
                        res++;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// 获取玩家在指定区域通过的关卡百分比
        /// </summary>
        public static float GetPlayerSectionProgress(PlayerData player, int sid)
        {
            // A section in state 1 reports 0 progress, and a section with no configured cells
            // reports -1.
            if (player.Profile.Sections.QueryInt(sid.ToString()) == 1)
            {
                return 0;
            }
            List<MapGridInfo> cList = ConfigHelper.GetCellsListBySectID(sid);
            if (cList.Count == 0)
            {
                //...不应该走到这一步
                return -1f;
            }
            float cnt = cList.Count;
            float curr = 0f;
            foreach (MapGridInfo item in cList)
            {
                if (player.Profile.Cells.QueryInt(item.id.ToString()) == 0)
                {
                    curr++;
                }
            }
            // The result is the fraction of the section's cells whose value is 0. For example, 3
            // of 4 cells gives 0.75.
            return curr / cnt;
        }

        /// <summary>
        /// 获取玩家在当前章节的进度
        /// 检查的是玩家已经通过的节点数量，以及节点总量
        /// </summary>
        public static float GetPlayerChapterProgress(PlayerData player, int chapterID = 1)
        {
            // The denominator counts the cells of every section in the chapter, including sections
            // in state 1, while the numerator counts only passed cells. For example, a state-0
            // section of 4 cells and a state-1 section of 4 cells give 0.5.
            List<MapSectionInfo> list = ConfigHelper.GetSectionListByChapter(chapterID);
            float sum = 0;
            float curr = 0;
            foreach (var item in list)
            {
                List<MapGridInfo> cList = ConfigHelper.GetCellsListBySectID(item.id);
                sum += cList.Count;
                int p = player.Profile.Sections.QueryInt(item.id.ToString());
                if (p == 1)
                {
                    continue;
                }
                if (p == 0)
                {
                    curr += cList.Count;
                    continue;
                }

                foreach (MapGridInfo info in cList)
                {
                    if (player.Profile.Cells.QueryInt(info.id.ToString()) == 0)
                    {
                        curr++;
                    }
                }
            }
            return curr / sum;
        }

        /// <summary>
        /// 获取指定某区域上次征服到的格子
        /// </summary>
        /// <param name="player">玩家</param>
        /// <param name="sid">区域</param>
        /// <returns>返回次玩家上的指定区域征服到的格子，如果返回0说明这个区域尚未被开启，或者首次进入该区域</returns>
        public static int GetLastConqueringGrid(PlayerData player, int sid)
        {
            List<MapGridInfo> list = ConfigHelper.GetCellsListBySectID(sid);
            // Among boss cells (category 1) with a positive value, the smallest id wins.
            int resultLatestID = int.MaxValue;
            foreach (var info in list)
            {
                //Boss关卡
                if (info.category == 1)
                {
                    if (player.Profile.Cells.QueryInt(info.id.ToString()) > 0)
                    {
                        resultLatestID = System.Math.Min(resultLatestID, info.id);
                    }
                }
            }

            // Without such a boss cell, the first non-boss cell in config order with a positive
            // value is taken. If none matches, the result stays int.MaxValue.
            if (resultLatestID == int.MaxValue)
            {
                foreach (var info in list)
                {
                    //通常关卡
                    if (info.category != 1)
                    {
                        if (player.Profile.Cells.QueryInt(info.id.ToString()) > 0)
                        {
                            resultLatestID = info.id;
                            break;
                        }
                    }
                }
            }

            return resultLatestID;
        }

        /// <summary>
        /// 获取玩家第一个进度最小的格子的ID
        /// </summary>
        /// <param name="player"></param>
        /// <param name="category">1-boss关卡，2-活动关卡</param>
        /// <returns></returns>
        public static int GetMinIDGrid(PlayerData player, int category = 1)
        {
            // Cells with value 0 are skipped, as are ids that have no config record. The smallest
            // id of the requested category wins, and -1 means none was found. int.Parse throws on
            // a non-numeric key.
            int resultID = int.MaxValue;
            foreach (KeyValuePair<string, object> item in player.Profile.Cells)
            {
                if ((int)item.Value == 0)
                {
                    continue;
                }
                MapGridInfo info = ConfigMgr.Instance.GetMapGridInfo(int.Parse(item.Key));
                if (info == null)
                {
                    //没关系,跳过
                    continue;
                }
                if (info.category == category)
                {
                    resultID = System.Math.Min(resultID, info.id);
                }
            }
            if (resultID == int.MaxValue)
            {
                return -1;
            }
            return resultID;
        }

        /// <summary>
        /// 获取指定章节的，各关卡通过信息字典
        /// </summary>
        /// <param name="player">玩家</param>
        /// <param name="chapterID">章节ID</param>
        /// <returns>返回包含了指定章节内所有区域的开启状态的一个字典，其中如果某区域可征服则值为2，已征服为0，未解锁为1</returns>
        public static Dictionary<int, int> GetSectionStateDic(PlayerData player, int chapterID)
        {
            // Section states are remapped: stored 0 becomes 0, stored 1 becomes 2 and stored 2
            // becomes 1. Any other stored value leaves the section out. The ContainsKey checks
            // keep the first entry if the config lists a section twice.
            Dictionary<int, int> resultDic = new Dictionary<int, int>();
            List<MapSectionInfo> sList = ConfigHelper.GetSectionListByChapter(chapterID);
            foreach (var sInfo in sList)
            {
                int i = sInfo.id;
                int val = player.Profile.Sections.QueryInt(sInfo.id.ToString());
                switch (val)
                {
                    case 0:
                        if (!resultDic.ContainsKey(i))
                        {
                            resultDic.Add(i, 0);//已征服
                        }
                        break;
                    case 1:
                        if (!resultDic.ContainsKey(i))
                        {
                            resultDic.Add(i, 2);//可征服
                        }
                        break;
                    case 2:
                        if (!resultDic.ContainsKey(i))
                        {
                            resultDic.Add(i, 1);//未获得
                        }
                        break;
                }
            }
            return resultDic;
        }

        /// <summary>
        /// 获取指定区域内，各格子通过信息组成的一个字典
        /// </summary>
        /// <param name="player">玩家</param>
        /// <param name="sid">区域</param>
        /// <returns> 返回包含了指定区域内所有格子的开启状态的一个字典</returns>
        public static Dictionary<int, int> GetGridStateDic(PlayerData player, int sid)
        {
            // Every cell of the section starts at 0. An initial cell with a positive value becomes
            // 2 and lifts its unlock neighbours to at least 1. A passed cell (value 0) becomes 3
            // and lifts its neighbours to at least 2 and theirs to at least 1. The spread never
            // lowers a value and never reaches 3, so a 3 is never overwritten by it.
            Dictionary<int, int> resultDic = new Dictionary<int, int>();
            List<MapGridInfo> cList = ConfigHelper.GetCellsListBySectID(sid);
            foreach (var item in cList)
            {
                int val = player.Profile.Cells.QueryInt(item.id.ToString());
                int i = item.id;
                if (!resultDic.ContainsKey(i))
                {
                    resultDic.Add(i, 0);//未征服
                }
                if (item.initial == 1 && val > 0)
                {
                    resultDic[i] = 2;
                    ChangeGridState(i, 1, resultDic);
                }
                else if (val == 0)
                {
                    resultDic[i] = 3;
                    ChangeGridState(i, 2, resultDic);
                }
            }
            return resultDic;
        }

        /// <summary>
        /// This raises each cell unlocked by id to at least state, then recurses with state - 1,
        /// and stops at 0. The depth therefore bounds the recursion even if the unlock links form a
        /// cycle. For example, state 2 gives the direct neighbours at least 2 and their neighbours
        /// at least 1.
        /// </summary>
        private static void ChangeGridState(int id, int state, Dictionary<int, int> dic)
        {
            if (state <= 0)
            {
                return;
            }
            List<int> lst = ConfigHelper.GetUnlockGridCells(id);
            foreach (int item in lst)
            {
                if (!dic.ContainsKey(item))
                {
                    dic.Add(item, state);
                }
                else if (dic[item] < state)
                {
                    dic[item] = state;
                }
                ChangeGridState(item, state - 1, dic);
            }
        }

        /// <summary>
        /// 判断指定节点是否已通过
        /// </summary>
        public static bool CheckCellPassed(PlayerData player, int cid)
        {
            // A cell counts as passed when its config exists, its section is not in state 1, and
            // its own value is 0.
            MapGridInfo info = ConfigMgr.Instance.GetMapGridInfo(cid);
            if (info == null)
            {
                //不存在的格子默认未通过……
                return false;
            }
            int sid = info.section_id;
            if (player.Profile.Sections.QueryInt(sid.ToString()) != 1
                && player.Profile.Cells.QueryInt(cid.ToString()) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取玩家背包内的指定道具列表
        /// </summary>
        public static List<Stuff> GetPlayerStuff(PlayerData player, int type, int subType, bool getUsed = false)
        {
            List<Stuff> stfList = new List<Stuff>();
            foreach (Stuff item in player.StuffMgr.Values)
            {
                // Used must equal getUsed exactly, so the default returns only unworn items and
                // true returns only worn ones.
                if (item.stInfo.type == type && item.stInfo.sub_type == subType && item.Used == getUsed)
                {
                    stfList.Add(item);
                }
            }
            return stfList;
        }

        /// <summary>
        /// 给定道具集合，返回对应合成组ID的集合
        /// </summary>
        public static List<int> GetComposeGroupInStuffs(List<Stuff> stuffLst)
        {
            // Each stuff with a compose record contributes its group once, and stuff without a
            // record is ignored.
            HashSet<int> tmpHash = new HashSet<int>();
            List<int> lst = new List<int>();
            foreach(var stuff in stuffLst)
            {
                ItemComposeInfo info = ConfigMgr.Instance.GetItemComposeInfo(stuff.id);
                if (info != null)
                {
                    if(!tmpHash.Contains(info.group))
                    {
                        tmpHash.Add(info.group);
                    }
                }
            }
            foreach(var item in tmpHash)
            {
                lst.Add(item);
            }
            return lst;
        }
        /// <summary>
        /// 检查指定类别的道具中，有没有哪个可以进行合成的
        /// </summary>
        /// <param name="player">玩家</param>
        /// <param name="lstType">子类规则List</param>
        /// <param name="itemType">大类类型</param>
        /// <param name="includeUsed">是否将正在使用的道具也计算进去</param>
        /// <returns></returns>
        public static bool CheckCanCompose(PlayerData player, List<int> lstType, int itemType, bool includeUsed = false)
        {
            // For each sub type, the unworn items of that type are gathered, and every compose id
            // in each of their groups is tested. The first id that has a reward and whose count
            // reaches cost_num answers true. includeUsed affects only the counting, not which
            // groups are gathered.
            foreach (int stuffSubType in lstType)
            {
                List<int> composeGroupLst = GetComposeGroupInStuffs(GetPlayerStuff(player, itemType, stuffSubType));
                foreach (int groupID in composeGroupLst)
                {
                    List<int> tmp = ConfigHelper.GetComposeGroup(groupID);
                    foreach (int tmid in tmp)
                    {
                        ItemComposeInfo tmpinfo = ConfigMgr.Instance.GetItemComposeInfo(tmid);
                        if (tmpinfo == null)
                        {
                            // A group that lists an id with no compose record throws, so config
                            // errors surface here instead of being skipped.
                            throw new System.Exception("组id配置错误！");
                        }
                        if (tmpinfo.reward_item != 0)
                        {
                            if (GetStuffCount(player, tmid, includeUsed) >= tmpinfo.cost_num)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据配置，计算达到指定心法需要的时间
        /// </summary>
        public static long GetNeiliReachTime(PlayerData player, int neiliID)
        {
            // Either neili id missing gives -1, and a target at or below the current id gives 0.
            NeiliInfo currInfo = ConfigMgr.Instance.GetNeiliInfo(player.Profile.NeiliID);
            NeiliInfo curtInfo = ConfigMgr.Instance.GetNeiliInfo(neiliID);
            if (currInfo == null || curtInfo == null)
            {
                return -1;
            }
            if(currInfo.id >= curtInfo.id)
            {
                return 0;
            }
            int reqexp = 0;
            // The ids from the current one up to the target are walked, so the ids in between must
            // each have a record. The current level adds only its remaining exp, and each later
            // level adds its full exp.
            for(int i=currInfo.id;i<neiliID;++i)
            {
                if (currInfo.id == i)
                {
                    reqexp += currInfo.exp - player.Profile.NeiliExp;
                }
                else
                {
                    reqexp += ConfigMgr.Instance.GetNeiliInfo(i).exp;
                }
            }
            // The total is divided by the current level's exp_cycle plus the player's speed bonus,
            // and the whole number of cycles is multiplied by NeiLiCycle. For example, 60
            // remaining plus 200 for the next level over a rate of 13 gives 20 cycles.
            return (reqexp / (long)(currInfo.exp_cycle + player.Profile.NeiliSpeedAdd)) * GlobalConst.NeiLiCycle;
        }

        /// <summary>
        /// 检查某个道具是否可以被合成（是否具备条件）
        /// </summary>
        public static bool CheckStuffCanCompose(PlayerData player, string token)
        {
            // This fails for an unknown token, an item not flagged compose, a missing compose
            // record, or a record with no reward_item.
            Stuff stf = player.StuffMgr.GetStuff(token);
            if (stf == null)
            {
                return false;
            }
            if (stf.stInfo.compose == 0)
            {
                return false;
            }
            ItemComposeInfo info = ConfigMgr.Instance.GetItemComposeInfo(stf.id);
            if (info == null)
            {
                return false;
            }
            if (info.reward_item == 0)
            {
                return false;
            }
            int myCount = 0;
            // One is counted per inventory entry with the same item id, and this total is compared
            // with cost_num.
            foreach (var item in player.StuffMgr.Values)
            {
                if(((Stuff)item).id == stf.id)
                {
                    myCount++;
                }
            }
            if (myCount >= info.cost_num)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查某个道具是否可以被合成（是否具备条件）（有人用！）
        /// </summary>
        public static bool CheckStuffCanCompose(PlayerData player, string token, Dictionary<int, int> dicCount)
        {
            // The checks are the same as in the other overload, but the owned amount comes from
            // the caller's dicCount keyed by item id, and a missing key counts as 0.
            Stuff stf = player.StuffMgr.GetStuff(token);
            if(stf == null)
            {
                return false;
            }
            if (stf.stInfo.compose == 0)
            {
                return false;
            }
            ItemComposeInfo info = ConfigMgr.Instance.GetItemComposeInfo(stf.id);
            if (info == null)
            {
                return false;
            }
            if(info.reward_item == 0)
            {
                return false;
            }
            int myCount = dicCount.ContainsKey(stf.id) ? dicCount[stf.id] : 0;
            if (myCount >= info.cost_num)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取英雄装备的武器中，指定品质以上数量装备的总量
        /// </summary>
        public static int GetHeroEquipCntByRank(PlayerData player, int rank)
        {
            // Empty slot tokens and tokens no longer in the inventory are skipped. For example,
            // three worn items of rank 2, 4 and 5 with rank 4 give 2.
            Dbase values = player.HeroMgr.GetHero().Equip;
            Stuff stuff = null;
            int result = 0;
            foreach (string value in values.Values)
            {
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                else
                {
                    stuff = (Stuff)player.StuffMgr.Query(value);
                    if (stuff != null)
                    {
                        if (stuff.stInfo.rank >= rank)
                        {
                            result++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取英雄配置的技能中指定品质以上数量技能的总量
        /// </summary>
        public static int GetHeroSkillCntByRank(PlayerData player, int rank)
        {
            int result = 0;
            Hero hero = player.HeroMgr.GetHero();
            // The current hero's three skill slots are checked, counting skills whose GetInfo(0)
            // rank is at least the given rank. Empty or unknown slots count as nothing.
            List<string> values = new List<string>{hero.S1, hero.S2, hero.S3};
            string skillGid = string.Empty;
            Skill skill = null;
            for (int i = 0; i < values.Count; i++)
            {
                skillGid = values[i];
                if (string.IsNullOrEmpty(skillGid))
                {
                    continue;
                }
                else
                {
                    skill = (Skill)player.SkillMgr.Query(skillGid);
                    if (skill != null)
                    {
                        if (skill.GetInfo(0).rank >= rank)
                        {
                            result++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据道具ID 获取 技能信息
        /// </summary>
        public static Skill GetSkillByItemId(PlayerData player, int item_id)
        {
            ItemInfo item = ConfigMgr.Instance.GetItemInfo(item_id);
            if (item == null)
                return null;
            // Only items of type 3 and sub_type 1 are mapped. The first skill tree entry that uses
            // the item gives the skill group, and the player's skill of that group is returned, or
            // null.
            if (item.type == 3 && item.sub_type == 1)
            {
                Dictionary<int, SkillTreeInfo> tree = ConfigMgr.Instance.GetSkillTreeInfos();
                int sk_gid = 0;
                foreach (var info in tree.Values)
                {
                    if (item_id == info.item_id)
                    {
                        sk_gid = info.skill_group;
                        break;
                    }
                }
                if (sk_gid == 0)
                    return null;

                return player.SkillMgr.GetSkill_gid(sk_gid);
            }

            return null;
        }

        public static Dbase GetBattleDbase(PlayerData player)
        {
            // The current hero's stats, the player's energy bonuses and the three slot skill ids
            // are packed under short keys. An empty slot is stored as 0, so s1 to s3 keep their
            // slot positions, unlike GetHeroSkillLst.
            Dbase ret = new Dbase();

            Hero h = player.HeroMgr.GetHero();

            Skill sk;
            sk = (Skill)player.SkillMgr.Query(h.S1);
            int s1 = sk == null ? 0 : sk.GetSkillID(0);
            sk = (Skill)player.SkillMgr.Query(h.S2);
            int s2 = sk == null ? 0 : sk.GetSkillID(0);
            sk = (Skill)player.SkillMgr.Query(h.S3);
            int s3 = sk == null ? 0 : sk.GetSkillID(0);

            ret.Add("name", player.Profile.Name);

            ret.Add("id", h.id);
            ret.Add("lvl", h.Level);
            ret.Add("hp", h.HP);
            ret.Add("atk", h.Attack);
            ret.Add("dfd", h.Defend);
            ret.Add("agi", h.Agi);
            ret.Add("str", h.Str);
            ret.Add("mag", h.Mag);
            ret.Add("nl", h.Neili);
            ret.Add("nlid", h.NeiliID);
            ret.Add("quick", h.Quick);

            ret.Add("hit", h.Hit);
            ret.Add("dodge", h.Dodge);
            ret.Add("block", h.Block);
            ret.Add("ctc", h.Critical);
            ret.Add("ctcp", h.CriticalProtect);

            ret.Add("w_r", h.Weapon_resistance);
            ret.Add("s_r", h.Surgery_resistance);
            ret.Add("m_r", h.Magic_resistance);

            ret.Add("np_s", h.NeiliPunishReduce_Self);
            ret.Add("np_e", h.NeiliPunishAdd_Enemy);

            ret.Add("iadd", player.GrowProfile.InitEnergyAdd);
            ret.Add("aadd", player.GrowProfile.AttackEnergyAdd);
            ret.Add("hadd", player.GrowProfile.HurtEnergyAdd);
            ret.Add("sadd", player.GrowProfile.SkillEnergyAdd);

            ret.Add("s1", s1);
            ret.Add("s2", s2);
            ret.Add("s3", s3);

            return ret;
        }

        public static int GetHighestRankItem(PlayerData player)
        {
            // The lookup is keyed by the player's current NeiliID.
            return ConfigHelper.GetHighestRankItem(player.Profile.NeiliID);
        }

        public static int[] ChickenItems = new int[]
        {
            3031,
            3032,
            3033,
            3034
        };

        /// <summary>
        /// 第2个技能是否解锁了
        /// </summary>
        public static bool Skill2Open(PlayerData player)
        {
            // The second skill slot counts as open when every condition in group 4023 is met.
            return bnCommonHelper.IsCondGpActive(player, 4023);
        }

        /// <summary>
        /// 第3个技能是否解锁了
        /// </summary>
        public static bool Skill3Open(PlayerData player)
        {
            // The third skill slot counts as open when every condition in group 4024 is met.
            return bnCommonHelper.IsCondGpActive(player, 4024);
        }

    }
}
