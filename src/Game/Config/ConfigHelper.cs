/*
 * Static lookups over the configuration tables exposed by ConfigMgr.Instance. Most methods scan
 * one table linearly and return the first match, a sum, a maximum or a filtered list. When nothing
 * matches they fall back to 0, -1, null or an empty string. The split helpers at the top turn
 * delimited config strings into int or float lists, and the material, map unlock and stage-list
 * lookups further down reuse them. The hero, skill, equipment, neili, gongfa and map helpers call
 * one another rather than sharing state. The only stored state is a chapter-to-stage-count
 * dictionary, built on first use by the chapter methods or by an explicit BuildChapterDic call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DraroTia;
using Swift;

namespace Game.Config
{
    /// <summary>
    /// Apart from the split helpers, every method reads through ConfigMgr.Instance at call time, so
    /// results follow whatever tables it holds then. Nothing is cached except chapterDic.
    /// </summary>
    public static class ConfigHelper
    {
        #region 常用解析相关
        
        /// <summary>
        /// 解析一个数字序列(都是int）。
        /// </summary>
        /// <param name="str"></param>
        /// <param name="spliter"></param>
        /// <returns></returns>
        public static List<int> SplitToIntList(string str, char spliter = '&')
        {
            // The result starts empty, so null or empty input returns an empty list rather than
            // null.
            var rst = new List<int>();
            if (!string.IsNullOrEmpty(str))
            {
                int tval;
                var dataArr = str.Split(spliter);
                foreach (var value in dataArr)
                {
                    // Pieces that fail to parse are dropped silently, including empty pieces from
                    // doubled or trailing separators. For example "3&&x&5" gives [3, 5].
                    if (int.TryParse(value, out tval))
                    {
                        rst.Add(tval);
                    }
                }
            }
            return rst;
        }

        /// <summary>
        /// 2维数组的解析。
        /// </summary>
        /// <param name="strList"></param>
        /// <returns></returns>
        public static List<int> SplitToIntList(string[] strList)
        {
            var rst = new List<int>();
            // strList itself must be non-null. Each element is split with the default '&' and the
            // results are concatenated in order, so {"1&2", "3"} gives [1, 2, 3]. Null or empty
            // elements add nothing.
            for (var i = 0; i < strList.Length; i++)
            {
                var vList = SplitToIntList(strList[i]);
                rst.AddRange(vList.ToArray());
            }
            return rst;
        }

        /// <summary>
        /// 解析float
        /// </summary>
        /// <param name="str"></param>
        /// <param name="spliter"></param>
        /// <returns></returns>
        public static List<float> SplitToFloatList(string str, char spliter = '&')
        {
            var rst = new List<float>();
            if (!string.IsNullOrEmpty(str))
            {
                float tval;
                var dataArr = str.Split(spliter);
                // As in the int version, pieces that do not parse are skipped, so "1.5&a&2" gives
                // [1.5, 2].
                foreach (var value in dataArr)
                {
                    // Parsed with the invariant culture, so '.' is the decimal separator whatever
                    // the device locale.
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out tval))
                    {
                        rst.Add(tval);
                    }
                }
            }
            return rst;
        }
        
        /// <summary>
        /// 从逗号分隔的字符串是否包含某个值。
        /// </summary>
        /// <param name="strsingle"></param>
        /// <param name="strall"></param>
        /// <returns></returns>
        public static bool IsInList(string strsingle, string strall)
        {
            // strall must be non-null; it is cut on '&' only. The pieces are not trimmed, so " 3"
            // and "3" remain different strings when passed on.
            var datalst = strall.Split('&');
            return Swift.FC.Contains(datalst, strsingle);
        }
        #endregion
        
        #region 英雄相关
        
        /// <summary>
        /// 获得下一个英雄突破空间，传入现有空间和下一个空间。
        /// </summary>
        /// <param name="preCost"></param>
        /// <param name="nextCost"></param>
        /// <returns></returns>
        public static int GetSkillProb(int preCost, int nextCost)
        {
            // Both costs are integer-divided by 100 before matching the used and now columns. For
            // example 250 and 399 become 2 and 3, and any value below 100 becomes 0.
            preCost /= 100;
            nextCost /= 100;
            // The first row in table iteration order whose used and now both match wins. When no
            // row matches the probability is 0.
            foreach (var skillInfo in ConfigMgr.Instance.GetSkillComboInfos().Values)
            {
                if (skillInfo.used == preCost && skillInfo.now == nextCost)
                {
                    return skillInfo.probability;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// 判断3个空间的英雄，是否满品级了。
        /// </summary>
        /// <param name="hero">Heroid</param>
        /// <returns></returns>
        public static bool IsHeroMaxRank(Hero hero)
        {
            // A hero counts as maxed when no entry in its group has rank Quality + 1. This relies
            // on hero.Quality holding the same rank number used in the hero table.
            return (GetNextHeroRank(hero.hInfo.group, hero.Quality)) == 0;
        }
        
        /// <summary>
        /// 获得hero最高品阶是多少
        /// </summary>
        /// <param name="Heroid"></param>
        /// <returns></returns>
        public static int GetheroMaxRank(int gid)
        {
            // Keeps the largest rank among entries of group gid. The result is 0 if the group has
            // no entries, or if none of its ranks is above 0.
            int tval = 0;
            foreach (var heroinfo in ConfigMgr.Instance.GetHeroInfos())
            {
                if (gid == heroinfo.Value.group && tval < heroinfo.Value.rank)
                {
                    tval = heroinfo.Value.rank;
                }
            }
            return tval;
        }
        
        /// <summary>
        /// 判断是否是万中无一的紫，对于GS侧的Hero类来说的。
        /// 主要是2017 9月的黄换紫，制造紫的紫时，控制情况反馈。
        /// </summary>
        /// <param name="hero"></param>
        /// <returns></returns>
        public static bool IsRealPurpleHero(Hero hero)
        {
            // Walks upward from the hero's current rank while the next rank exists in its group.
            // It returns true as soon as the walk reaches rank 11, that is 10 + 1. For example,
            // Quality 9 with ranks 10 and 11 configured steps to 10, then 11, and returns true. A
            // gap in the ranks ends the walk with false. A hero already at 11 or above can never
            // hit 11 after incrementing, so it also gets false.
            int gid = hero.hInfo.group;
            int commonpurplerank = 10;
            int rank = hero.Quality;
            while (GetNextHeroRank(gid, rank) != 0)
            {
                rank++;
                if (rank == commonpurplerank + 1) 
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 加空间，获得下一个空间等级给出的Heroid
        /// </summary>
        /// <param name="group"></param>
        /// <param name="rank"></param>
        /// <returns></returns>
        public static int GetNextHeroRank(int group, int rank)
        {
            // Returns the id of the entry with the same group and rank + 1, or 0 when there is
            // none. IsHeroMaxRank and IsRealPurpleHero read 0 as "no higher rank".
            var id = GetHeroInfo(group, rank + 1);
            if (id != null)
            {
                return id.id;
            }
            return 0;
        }

        /// <summary>
        /// Heroid c#的天，为毛IEnmerable没有FirstorDefault这种扩展函数。
        /// </summary>
        /// <param name="group"></param>
        /// <param name="rank"></param>
        /// <returns></returns>
        public static HeroInfo GetHeroInfo(int group, int rank)
        {
            // Linear scan that returns the first entry in iteration order matching both group and
            // rank, so a duplicated group/rank pair only ever yields one row. Returns null when no
            // entry matches.
            foreach (var heroinfo in ConfigMgr.Instance.GetHeroInfos())
            {
                if (group == heroinfo.Value.group && rank == heroinfo.Value.rank)
                {
                    return heroinfo.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 拿到升品阶的限制材料，只拿一个。
        /// </summary>
        /// <param name="heroid"></param>
        /// <returns></returns>
        public static void GetHeroUpgradeMatLimit(int heroid, out int needtype, out int needrank, out int needcount)
        {
            // The outputs are zeroed first, so callers get 0, 0, 0 when the rank row is missing or
            // the chosen material string is empty or "0".
            needtype = 0;
            needrank = 0;
            needcount = 0;
            // heroinfo is used without a null check, so heroid must exist in the hero table.
            var heroinfo = ConfigMgr.Instance.GetHeroInfo(heroid);
            var rinfo = ConfigMgr.Instance.GetRankInfo(heroinfo.rank);
            if (rinfo != null)
            {
                var mat = string.Empty;
                //阵营如果是正邪，就取正邪的值
                if (heroinfo.camp == 5 || heroinfo.camp == 6)
                {
                    mat = rinfo.special_required;
                }
                else
                {
                    mat = rinfo.ordinary_required;
                }
                if (!string.IsNullOrEmpty(mat) && mat != "0")
                {
                    // The material string is '#'-separated as type, rank, count. For example
                    // "3#2#5" gives needtype 3, needrank 2, needcount 5.
                    var matCost = SplitToIntList(mat, '#');
                    if (matCost.Count != 3)
                    {
                        new Exception(LanguageMgr.Instance.GetText("CONFIGHELPER_153", "英雄品阶参数配置错误"));
                    }
                    //0如果表示是任意碎片。
                    needtype = matCost[0];
                    needrank = matCost[1];
                    needcount = matCost[2];
                }
            }
        }

        /// <summary>
        /// 传入rank，拿到当前品阶下，英雄可强化等级的上限。
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public static int GetHeroMaxLevel(int rank)
        {
            // The level cap for a rank is that rank row's grade_limit, or 0 when the rank is not
            // configured.
            var rankinfo = ConfigMgr.Instance.GetRankInfo(rank);
            if(rankinfo != null)
            {
                return rankinfo.grade_limit;
            }
            return 0;
        }
        
        /// <summary>
        /// 获取某个Hero理论上能达到的最高等级
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public static int GetHeroTotalMaxLevel(int gid)
        {
            // Takes the group's highest rank and reads grade_limit from it directly. That rank
            // must therefore have a rank row, including rank 0 when the group has no heroes.
            int maxRank = GetheroMaxRank(gid);
            var rankInfo = ConfigMgr.Instance.GetRankInfo(maxRank);
            return rankInfo.grade_limit;
        }
        #endregion

        #region 技能相关
        
        /// <summary>
        /// 获得指定属性hero的某个关闸等级的技能id，主要是升级主页的UI中用到，发送强化协议是通过pid传递的。
        /// </summary>
        /// <param name="Heroid"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static int GetSkillID(int gid, int grade)
        {
            // Returns the id of the first skill in group gid at the given grade, or 0 when none
            // matches.
            foreach (var skillInfo in ConfigMgr.Instance.GetSkillInfos().Values)
            {
                if (skillInfo.group == gid && skillInfo.grade == grade)
                {
                    return skillInfo.id;
                }
            }
            return 0;
        }

        /// <summary>
        /// 拿到指定Heroid的首阶信息
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public static SkillInfo GetSkillGroupInfo(int gid)
        {
            // The grade-1 entry is treated as the group's first step. Returns null if the group
            // has no grade-1 skill.
            foreach (var skillInfo in ConfigMgr.Instance.GetSkillInfos().Values)
            {
                if (skillInfo.group == gid && skillInfo.grade == 1)
                {
                    return skillInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取指定技能组数据最高技能的等级，根据new_hintInfo计算品阶上限
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public static int GetHighestLvlInSkillGroup(int gid)
        {
            // Only the grade-1 skill is consulted. The cap comes from that skill's rank through
            // GetSkillLimit, so ranks on higher grades of the group do not affect it. Returns 0
            // when the group has no grade-1 skill.
            var sId = GetSkillID(gid, 1);
            if (sId > 0)
            {
                var sInfo = ConfigMgr.Instance.GetSkillInfo(sId);
                return GetSkillLimit(sInfo.rank);
            }
            return 0;
        }

        /// <summary>
        /// 获得某个技能理论上最高强化到几级。
        /// </summary>
        /// <param name="skillid"></param>
        /// <returns></returns>
        public static int GetSkillMaxLevel(int skillid)
        {
            if (skillid > 0)
            {
                // Non-positive ids short-circuit to 0. A positive id is dereferenced directly, so
                // it must exist in the skill table.
                var sInfo = ConfigMgr.Instance.GetSkillInfo(skillid);
                return GetSkillLimit(sInfo.rank);
            }
            return 0;
        }

        /// <summary>
        /// 拿到技能突破上限的表，这个应该后期重构成子表。
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public static int GetSkillLimit(int rank)
        {
            // Shared by GetHighestLvlInSkillGroup and GetSkillMaxLevel. An unknown rank gives a
            // cap of 0.
            var rankinfo = ConfigMgr.Instance.GetRankInfo(rank);
            if (rankinfo == null)
            {
                return 0;
            }
            return rankinfo.skill_level_limit;
        }

        /// <summary>
        /// 获得指定品阶和等级组的装备强化上限。
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="level_id"></param>
        /// <returns></returns>
        public static int GetEquipEnhanceLimit(int rank, int level_id)
        {
            // Matches on rank and level_id only, ignoring grade. If rows for the same pair carry
            // different enhance_limit values, the result depends on which row the table yields
            // first.
            foreach (var einfo in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
            {
                if (einfo.rank == rank && einfo.level_id == level_id)
                {
                    return einfo.enhance_limit;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获得装备强化到指定等级所需的经验。
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="level_id"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static int GetEquipEnhanceExp(int rank, int level_id, int grade)
        {
            // Needs an exact rank, level_id and grade match. A missing grade returns 0, and in the
            // running total below it silently contributes nothing.
            foreach (var einfo in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
            {
                if (einfo.rank == rank && einfo.level_id == level_id && einfo.grade == grade)
                {
                    return einfo.@required;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获得装备从1级强化到指定等级的累计经验。
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="level_id"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static int GetEquipEnhanceExp_Total(int rank, int level_id, int grade)
        {
            int total = 0;
            // Sums the per-grade costs for grades 1 through grade inclusive. Costs of 10, 20 and
            // 30 with grade 3 give 60, and grade 0 or below gives 0. Each step rescans the whole
            // enhance table.
            for (int g = 1; g <= grade; g++)
            {
                total += GetEquipEnhanceExp(rank, level_id, g);
            }
            return total;
        }

        /// <summary>
        /// 获得指定品阶和等级组的装备强化值。
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="level_id"></param>
        /// <returns></returns>
        public static int GetEnhanceValue(int rank, int level_id)
        {
            // Uses the same first-match-on-rank-and-level_id rule as GetEquipEnhanceLimit, but
            // reads enhance_value.
            foreach (var einfo in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
            {
                if (einfo.rank == rank && einfo.level_id == level_id)
                {
                    return einfo.enhance_value;
                }
            }
            return 0;
        }
        
        #endregion

        #region XP相关

        /// <summary>
        /// 拿到碎片强化英雄经验的值
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static int GetSectExp(int grade)
        {
            // Returns the grade row's cost_sect_exp, or 0 when that grade is not configured.
            var info = ConfigMgr.Instance.GetSectGradeInfo(grade);
            if (info != null)
            {
                return info.cost_sect_exp;
            }
            return 0;
        }
        
        #endregion

        #region 经验值与强化费用计算

        /// <summary>
        /// 获得指定等级的花费，比如要想升到5级，Heroid就计算0-4花的钱。
        /// 设计不能动态调整这个公式的关系，可能在极端情况下会出问题。所以给的值一致小于服务器的值，需要多少材料以配置为准。
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        /// 
        public static void UplevelCostCalc(int grade, out int money, out int heroexp, out int soul)
        {
            // The outputs start at zero, so a target below every configured grade returns all
            // zeros.
            money = 0;
            heroexp = 0;
            soul = 0;
            var hgiArr = ConfigMgr.Instance.GetHeroGradeInfos().Values;
            // Adds every row whose grade is at or below the argument, in any table order. The row
            // equal to the argument is included: grade 3 sums rows 1, 2 and 3, plus a grade-0 row
            // if one exists.
            foreach (var hgi in hgiArr)
            {
                if (hgi.grade <= grade)
                {
                    money = money + hgi.cost_money;
                    heroexp = heroexp + hgi.cost_hero_exp;
                    soul = soul + hgi.cost_dust;
                }
            }
           
        }
        
        #endregion

        #region 奖励相关

        /// <summary>
        /// 获得指定奖励的详细情况，主要是系数和数量。
        /// </summary>
        /// <param name="rid"></param>
        /// <returns></returns>
        public static List<RewardInfo> GetRewardList(int rid)
        {
            // Collects every row sharing the reward id, in table iteration order. The list is
            // empty for an unknown id.
            var rst = new List<RewardInfo>();
            var rwList = ConfigMgr.Instance.GetRewardInfos().Values;
            foreach (var rw in rwList)
            {
                if (rw.reward_id == rid)
                {
                    rst.Add(rw);
                }
            }
            return rst;
        }
        #endregion

        #region 任务相关
        
        public static List<TaskInfo> GetSortedTaskList()
        {
           
            // Builds a new list on each call, so callers may reorder or trim it without affecting
            // the table.
            var rst = new List<TaskInfo>();
            var curdata = ConfigMgr.Instance.GetTaskInfos().Values;
            foreach (var item in curdata)
            {
                rst.Add(item);
            }
            // Sorts ascending by sort, then by id. The id tie-break makes the order deterministic,
            // because List.Sort is not stable. For example (sort 2, id 7) comes before (sort 2, id
            // 9), which comes before (sort 3, id 1).
            rst.Sort(delegate (TaskInfo a, TaskInfo b)
            {
                var rstval = (a.sort.CompareTo(b.sort));
                if (rstval == 0)
                {
                    rstval = (a.id.CompareTo(b.id));
                }
                return rstval;
            });
            return rst;
        }
        #endregion

        #region 文本处理 战报

        /// <summary>
        /// 拿到战报的模板
        /// </summary>
        /// <param name="efftype"></param>
        /// <returns></returns>
        public static string GetReportModTemplate(int efftype, int target = 0)
        {
            // Returns the first row of the requested type that accepts the target. A caller target
            // of 0 or a row target of 0 is accepted at once, while other rows need an exact target
            // match. Table order therefore decides ties. With rows (type 4, target 0) then (type
            // 4, target 2), a call with (4, 2) returns the first row's text.
            foreach (var item in ConfigMgr.Instance.GetReportInfos().Values)
            {
                if (item.type == efftype)
                {
                    //确定不能有优先级的问题
                    //或者是没有设置目标
                    if (target == 0 || item.target == 0)
                    {
                        return item.desc;
                    }
                    //有设置目标或者没有设置目标
                    if (item.target == target)
                    {
                        return item.desc;
                    }
                }
            }
            return string.Empty;
        }
        
        #endregion

        /// <summary>
        /// 获得技能带颜色的安名字 头疼了，好丑的字符串拼接
        /// </summary>
        /// <param name="skillid"></param>
        /// <returns></returns>
        public static string GetColorfulSkillName(int skillid)
        {
            // The skill and its rank row are both dereferenced, so they must exist. The color
            // value goes straight after '#' in a rich-text tag: color "ff0000" and name X give
            // <color=#ff0000>X</color>.
            var skill = ConfigMgr.Instance.GetSkillInfo(skillid);
            var rank = ConfigMgr.Instance.GetRankInfo(skill.rank);
            return string.Format("<color=#{0}>{1}</color>", rank.color, skill.name);
        }

        /// <summary>
        /// 获得Hero带颜色的安名字 头疼了，好丑的字符串拼接
        /// </summary>
        /// <param name="Heroid"></param>
        /// <returns></returns>
        public static string GetColorfulHeroName(int Heroid)
        {
            // Same tag layout as the skill version. The hero id and its rank row must both exist.
            var Hero = ConfigMgr.Instance.GetHeroInfo(Heroid);
            var rank = ConfigMgr.Instance.GetRankInfo(Hero.rank);
            return string.Format("<color=#{0}>{1}</color>", rank.color, Hero.name);
        }

        /// <summary>
        /// 获得道具带颜色的安名字 头疼了，好丑的字符串拼接
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public static string GetColorfulItemName(int ItemID)
        {
            // Same tag layout, read from the item table. The item and its rank row must both
            // exist.
            var item = ConfigMgr.Instance.GetItemInfo(ItemID);
            var rank = ConfigMgr.Instance.GetRankInfo(item.rank);
            return string.Format("<color=#{0}>{1}</color>", rank.color, item.name);
        }

        /// <summary>
        /// 获得关卡名字
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetLevelName(int id)
        {
            // A stage's name is its process_desc. An unknown stage id gives an empty string.
            var info = ConfigMgr.Instance.GetStageInfo(id);
            if (info != null)
            {
                return info.process_desc;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获得内力层级的总经验，就是一层的总经验
        /// </summary>
        /// <param name="neiliID"></param>
        /// <returns></returns>
        public static int GetTotalExpInNeili(int neiliID)
        {
            // neiliID must exist. The total adds the exp of every row sharing its level_id, so any
            // tier in a level with exp 100, 200 and 300 gives 600.
            var info = ConfigMgr.Instance.GetNeiliInfo(neiliID);
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            int rstval = 0;
            foreach (var item in lst.Values)
            {
                if (item.level_id == info.level_id)
                {
                    rstval += item.exp;
                }
            }
            return rstval;
        }

        /// <summary>
        /// 获得当前经验，相对本次经验环节的进度
        /// </summary>
        /// <param name="neiliID"></param>
        /// <param name="curexp"></param>
        /// <returns></returns>
        public static float GetNeiliExpProgress(int neiliID, int curexp)
        {
            // Rows in the same level with a smaller id count in full, the given row counts curexp,
            // and later rows count nothing. With ids 1 to 3 at exp 100, 200 and 300, neiliID 2 and
            // curexp 50, the result is (100 + 50) / 600 = 0.25. If every row's exp is 0, the float
            // division yields NaN instead of throwing.
            var info = ConfigMgr.Instance.GetNeiliInfo(neiliID);
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            int total = 0;
            int now = 0;
            foreach (var item in lst.Values)
            {
                if (item.level_id == info.level_id)
                {
                    total += item.exp;
                    if (item.id > info.id)
                        now += 0;
                    else if (item.id == info.id)
                        now += curexp;
                    else
                        now += item.exp;
                }
            }

            return now / ((float)total);
        }

        /// <summary>
        /// 获得目前的进度，比如可以显示 四级 四级还是十级这些。
        /// </summary>
        /// <param name="neiliID"></param>
        /// <returns></returns>
        public static string GetHighestProgressName(int neiliID)
        {
            // Finds the row with the highest id in the given tier's level and returns its
            // sub_level_progress_name. This is the name of the level's final step.
            var info = ConfigMgr.Instance.GetNeiliInfo(neiliID);
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            string rstval = string.Empty;
            int maxid = 0;
            foreach (var item in lst.Values)
            {
                if (item.level_id == info.level_id)
                {
                    if (item.id > maxid)
                    {
                        maxid = item.id;
                        rstval = item.sub_level_progress_name;
                    }
                }
            }
            if (maxid > 0)
            {
                return rstval;
            }
            // Reached only when no row in the level has a positive id. The given tier's own
            // progress name is used then.
            return info.sub_level_progress_name;
        }

        /// <summary>
        /// 拿到下一个NeiliID给出的内力ID
        /// </summary>
        /// <param name="neiliID"></param>
        /// <returns></returns>
        public static NeiliInfo GetNextNeili(int neiliID)
        {
            // The next tier is found purely by id + 1, so this relies on tier ids being
            // consecutive within the table.
            var nextid = neiliID + 1;
            return ConfigMgr.Instance.GetNeiliInfo(nextid);
        }

        /// <summary>
        /// 拿到内力累计经验，用于升级计算升级经验，这个方法是不对的，现统一用服务器等级值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetTotalNeiliExp(int id)
        {
            // Sums exp over all rows with an id strictly below id, across every level. With ids 1
            // to 3 at exp 100, 200 and 300, id 3 gives 300.
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            int total = 0;
            foreach (var item in lst.Values)
            {
                if (item.id < id)
                {
                    total += item.exp;
                }
            }
            return total;
        }
        
        /// <summary>
        /// 使用内力数值进入一个内力级别的查询
        /// </summary>
        /// <param name="neilival"></param>
        /// <returns></returns>
        public static NeiliInfo GetNeiliInfo(int neilival)
        {
            // Walks a running exp total and returns the first row where the total exceeds the
            // value, so a value on a boundary belongs to the next row. With exp 100 and 200, 99
            // gives row 1, 100 gives row 2, and 300 or more gives null. This assumes the table
            // iterates in ascending id order.
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            int val = 0;
            foreach (var item in lst.Values)
            {
                val += item.exp;
                if (val > neilival)
                {
                    return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// 获得指定内力值的下一级内力的值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static NeiliInfo GetNextNeiliInfo(int id)
        {
            // Same id + 1 step as GetNextNeili.
            return ConfigMgr.Instance.GetNeiliInfo(id+1);
        }
        public static int GetPhaseByAge(int age)
        {
            // Returns the id of the last phase visited before the first phase whose start_age is
            // above age. This is only right when the phases iterate in ascending start_age. With
            // starts 0, 6 and 12 for ids 1 to 3, age 8 gives 2. An age below the first start gives
            // 0.
            var lst = ConfigMgr.Instance.GetPhaseInfos();
            int rst = 0;
            foreach (var item in lst)
            {
                if (age < item.Value.start_age)
                {
                    break;
                }
                rst = item.Value.id;
            }
            return rst;
        }

        /// <summary>
        /// 拿到某个年龄的称号
        /// </summary>
        /// <param name="age"></param>
        /// <returns></returns>
        public static string GetTitleOfAge(int age)
        {
            // An age outside every bracket gives an empty title.
            var info = GetAgeInfo(age);
            if (info != null)
            {
                return info.title;
            }
            return string.Empty;
        }
        /// <summary>
        /// 拿到某年龄的称号配置，同上
        /// </summary>
        /// <param name="age"></param>
        /// <returns></returns>
        public static AgeTitleInfo GetAgeInfo(int age)
        {
            var lst = ConfigMgr.Instance.GetAgeTitleInfos();
            // Both bounds are inclusive, so age 10 fits [5, 10]. When brackets overlap, the first
            // in table order wins.
            foreach (var item in lst.Values)
            {
                if (age >= item.min_age && age <= item.max_age)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 拿到一个gp组的配置信息，用在招募挪窝等地。
        /// </summary>
        /// <param name="gpid"></param>
        /// <returns></returns>
        public static List<CondInfo> GetConditionsInGp(int gpid)
        {
            // Collects every condition row whose group equals gpid, in table order. The list is
            // empty for an unknown group.
            var rst = new List<CondInfo>();
            var lst = ConfigMgr.Instance.GetCondInfos();
            foreach (var item in lst)
            {
                if (item.Value.group == gpid)
                {
                    rst.Add(item.Value);
                }
            }
            return rst;
        }

        /// <summary>
        /// 拿到一个判断类型，这其实应该作为一个Gp的标识放到Gp中的，需要调整改造。
        /// </summary>
        /// <param name="gpid"></param>
        /// <returns></returns>
        public static int GetConditionType(int gpid)
        {
            // Takes the type of whichever row the group yields first. An empty group gives 0.
            var lst = GetConditionsInGp(gpid);
            if (lst.Count > 0)
            {
                return lst[0].condition_type;
            }
            return 0;
        }

        /// <summary>
        /// 拿到gp组内的第一个条件，因为条件目前不会同时出现两个，所以根据一个寻找即可。
        /// </summary>
        /// <param name="gpid"></param>
        /// <returns></returns>
        public static CondInfo GetFirstCondition(int gpid)
        {
            // GetSystemUnlockDesc depends on this returning null for an empty group, which is what
            // makes it fall back to an empty string.
            var lst = GetConditionsInGp(gpid);
            if (lst.Count > 0)
            {
                return lst[0];
            }
            return null;
        }

        /// <summary>
        /// 从Pid拿到名字
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isNpc"></param>
        /// <returns></returns>
        public static string GetHeroName(int id, bool isNpc)
        {
            // isNpc picks the NPC table or the hero table. Either branch returns an empty string
            // for an id that is not there.
            if (isNpc)
            {
                var npi = ConfigMgr.Instance.GetNpcInfo(id);
                if (npi != null)
                {
                    return npi.name;
                }
                return string.Empty;
            }
            else
            {
                var hinfo = ConfigMgr.Instance.GetHeroInfo(id);
                if (hinfo != null)
                {
                    return hinfo.name;
                }
                return string.Empty;
            }
        }

        #region 功法相关HELPER

        /// <summary>
        /// 获得参数Grade，参数节点内的额第一个节点id。
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public static int GetFirstPointOnFloor(int grade, int floor = 0)
        {
            // Returns the first effect row on the given grade and floor, with floor defaulting to
            // 0. Returns 0 when no row matches.
            foreach(var gfef in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if(gfef.grade == grade && gfef.floor == floor)
                {
                    return gfef.id;
                }
            }
            return 0;
        }
        /// <summary>
        /// 获得功法可加点的最高id。点加满后，服务器不让加点了。
        /// </summary>
        /// <param name="gfid"></param>
        /// <returns></returns>
        public static int GetGongfaEndPoint(int gfid)
        {
            // gfid must exist in the gongfa table, because its grade is read directly. The end
            // point is the largest effect id among that grade's rows.
            int grade = ConfigMgr.Instance.GetGongfaInfo(gfid).grade;
            return GetGongfaEndPoint_grade(grade);
        }

        public static int GetGongfaEndPoint_grade(int grade)
        {
            // Stays 0 when the grade has no rows. In that case the IsGongfaFull methods report
            // full for any pid of 0 or more.
            int rst = 0;//不能这样无视了，理论上不会有这种情况。
            foreach(var itm in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if (itm.grade == grade && itm.id > rst)
                {
                    rst = itm.id;
                }
            }
            return rst;
        }
        /// <summary>
        /// 功法是否加满了。
        /// </summary>
        /// <param name="gfid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static bool IsGongfaFull(int gfid, int pid)
        {
            // Full once pid reaches the end point. With an end point of 120, pid 120 gives true
            // and pid 119 gives false.
            return GetGongfaEndPoint(gfid) <= pid;
        }

        public static bool IsGongfaFull_grade(int grade, int pid)
        {
            // Same test, taking the grade directly instead of resolving it from a gongfa id.
            return GetGongfaEndPoint_grade(grade) <= pid;
        }

        /// <summary>
        /// 获得指定功法指定楼层的突破。
        /// </summary>
        /// <param name="gfid"></param>
        /// <returns></returns>
        public static GongfaKeyPInfo GetKeyOnGongfaFloor(int gfid, int floor)
        {
            // Returns the first key row that matches both the gongfa id and the floor, or null.
            foreach(var item in ConfigMgr.Instance.GetGongfaKeyPInfos().Values)
            {
                if (item.gongfa_id == gfid && item.floor == floor)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 获得指定功法的最高层数
        /// </summary>
        /// <param name="gfid"></param>
        /// <returns></returns>
        public static int GetTotalFloorCnt(int gfid)
        {
            // Returns the highest floor number among the effect rows of the gongfa's grade. It is
            // 0 both when the grade has no rows and when only floor 0 exists.
            int grade = ConfigMgr.Instance.GetGongfaInfo(gfid).grade;
            int rst = 0;
            foreach (var item in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if (item.grade == grade && item.floor > rst)
                {
                    rst = item.floor;
                }
            }
            return rst;
        }
        /// <summary>
        /// 获得指定功法所有的关键点编号
        /// </summary>
        /// <param name="gfid"></param>
        /// <returns></returns>
        public static Dictionary<int, int> GetKeyPoint(int gfid)
        {
            // Maps each key point (key_point == 1) of the gongfa's grade to the id of that
            // gongfa's key row on the same floor.
            var rst = new Dictionary<int, int>();
            int grade = ConfigMgr.Instance.GetGongfaInfo(gfid).grade;
            foreach (var item in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if (item.grade == grade && item.key_point == 1)
                {
                    // The key-row lookup is dereferenced, so every floor carrying a key point
                    // needs a key row for gfid. Dictionary.Add throws if the same effect id
                    // appears twice.
                    rst.Add(item.id, GetKeyOnGongfaFloor(gfid, item.floor).id);
                }
            }
            return rst;
        }
        /// <summary>
        /// 获得指定位置的功法得分，指定位置包含他自己这个点。
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static int GetGongfaScore(int grade, int pid)
        {
            // Sums the scores of every point in the grade whose id is at or below pid, so pid
            // itself counts. With ids 101 to 103 scoring 5, 5 and 10, pid 102 gives 10.
            int rst = 0;
            foreach (var item in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if (item.grade == grade && item.id <= pid)
                {
                    rst += item.score;
                }
            }
            return rst;
        }

        /// <summary>
        /// 获得指定功法指定楼层的所有功能点信息
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="floor"></param>
        /// <returns></returns>
        public static List<GongfaEffectInfo> GetGongfaPointsOnFloor(int grade, int floor)
        {
            // Returns every effect row of the grade on that floor, in table order.
            var rst = new List<GongfaEffectInfo>();
            foreach (var item in ConfigMgr.Instance.GetGongfaEffectInfos().Values)
            {
                if (item.grade == grade && item.floor == floor)
                {
                    rst.Add(item);
                }
            }
            return rst;
        }

        #endregion

        #region 药店，商店相关HELPER

        /// <summary>
        /// 获得内力可以购买的Shop，Page
        /// </summary>
        /// <param name="neiliID"></param>
        /// <returns></returns>
        public static List<int> GetShopInfoByNeiliID(int neiliID)
        {
            // Only shop rows whose lower equals neiliID exactly are considered. Pages are kept
            // distinct, in first-seen order.
            var rst = new List<int>(); ;
            foreach (var item in ConfigMgr.Instance.GetShopInfos().Values)
            {
                if (item.lower == neiliID && !rst.Contains(item.page))
                {
                    rst.Add(item.page);
                }
            }
            return rst;
        }

        #endregion

        #region 私学相关，教学对照相关等

        public static CourseInfo GetCourseByParam(int param)
        {
            // Returns the first course whose para matches, or null.
            foreach (var item in ConfigMgr.Instance.GetCourseInfos().Values)
            {
                if (item.para == param)
                {
                    return item;
                }
            }
            return null;
        }

        //获得指导组件
        public static List<GuideInfo> GetGuideGroup(int group)
        {
            // Collects guide rows in the group, in table order.
            var rst = new List<GuideInfo>();
            foreach (var item in ConfigMgr.Instance.GetGuideInfos().Values)
            {
                if (item.group == group)
                {
                    rst.Add(item);
                }
            }
            return rst;
        }

        //拿到courses
        public static List<CourseInfo> GetCourseByAge(int age)
        {
            // A course is included only when its age_appear equals the age exactly.
            var rst = new List<CourseInfo>();
            foreach (var item in ConfigMgr.Instance.GetCourseInfos().Values)
            {
                if (item.age_appear == age)
                {
                    rst.Add(item);
                }
            }
            return rst;
        }
        
        #endregion

        #region 私学领悟

        public static int GetCourseReward(int cid, int level)
        {
            // Needs a match on both course id and grade. Returns 0 when no row matches.
            foreach (var item in ConfigMgr.Instance.GetCourseRewardInfos().Values)
            {
                if (item.course == cid && item.grade == level)
                {
                    return item.reward;
                }
            }
            return 0;
        }

        #endregion
        
        #region 主线塔型

        public static bool IsLastStage(int id, int type)
        {
            // Type 1 asks the main-line table and type 2 the tower table. Any other type leaves
            // nxt at 0, so it reports the last stage, as does a configured next stage of 0.
            int nxt = 0;
            if (type == 1)
            {
                nxt = ConfigMgr.Instance.GetMainNextStage(id);
            }
            else if (type == 2)
            {
                nxt = ConfigMgr.Instance.GetTowerNextStage(id);
            }
            return nxt == 0;
        }

        #endregion

        #region 资质相关

        public static int GetSkillFloor(int skgid)
        {
            // Returns the floor of the first tree row for the skill group. An absent group also
            // gives 0, which cannot be told apart from a real floor 0.
            foreach (var item in ConfigMgr.Instance.GetSkillTreeInfos().Values)
            {
                if (item.skill_group == skgid)
                {
                    return item.floor;
                }
            }
            return 0;
        }

        public static SkillTreeInfo GetSkillTreeInfo(int skgid)
        {
            // Same match as GetSkillFloor, but returns the whole row, or null.
            foreach (var item in ConfigMgr.Instance.GetSkillTreeInfos().Values)
            {
                if (item.skill_group == skgid)
                {
                    return item;
                }
            }
            return null;
        }
        
        #endregion

        #region 道具获取途径相关

        /// <summary>
        /// 拿到道具的获取途径列表，配置的时候每个list中有一个最大权重。
        /// </summary>
        /// <param name="rgid"></param>
        /// <returns></returns>
        public static List<ItemRouteInfo> GetItemRouteList(int rgid)
        {
            // Collects every route in the group, in table order.
            var rst = new List<ItemRouteInfo>();
            foreach (var item in ConfigMgr.Instance.GetItemRouteInfos().Values)
            {
                if (item.route_group == rgid)
                {
                    rst.Add(item);
                }
            }
            return rst;
        }

        #endregion
        
        #region 装备强化的比值计算，Helper，

        /// <summary>
        /// 获得装备基于强化次数 强化值的加成。相对客户端总是显示强化过的值来说，这个应该乘以相应的倍率。
        /// 因为装备被认为是实时的可替换的，所以装备本身是不会有卡片属性的。
        /// Heroid装备造成的。
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="stars"></param>
        /// <returns></returns>
        public static float GetEquipEnhanceRatio(int eid, int stars = 0)
        {
            // The equipment id is looked up in the item table. Stars select the enhance row's
            // grade, and effect is stored as a percentage, so 150 gives 1.5. A missing item or
            // enhance row gives 0.
            var einfo = ConfigMgr.Instance.GetItemInfo(eid);
            if (einfo != null)
            {
                // GetEquipEnInfo takes level_id before rank, the reverse of the GetEquipEnhance*
                // methods above.
                var enhancebs = GetEquipEnInfo(einfo.level_id, einfo.rank, stars);
                if (enhancebs != null)
                {
                    return enhancebs.effect / 100.0f;
                }
            }
            return 0f;
        }

        /// <summary>
        /// 拿到指定装备强化的表格。
        /// </summary>
        /// <param name="level_id"></param>
        /// <param name="rank"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static EquipEnhanceInfo GetEquipEnInfo(int level_id, int rank, int grade)
        {
            // All three of level_id, rank and grade must match. Returns null when no row matches.
            foreach (var item in ConfigMgr.Instance.GetEquipEnhanceInfos())
            {
                if (item.Value.level_id == level_id && item.Value.rank == rank && item.Value.grade == grade)
                {
                    return item.Value;
                }
            }
            return null;
        }

        #endregion
        
        #region 关卡竞技场
        
        /// <summary>
        /// 拿到指定关卡中的npc总内力 
        /// </summary>
        /// <returns></returns>
        public static int GetNpcNeili(int stageID)
        {
            // An unknown stage gives 0.
            var stage = ConfigMgr.Instance.GetStageInfo(stageID);
            if (stage == null)
            {
                return 0;
            }
            int rstVal = 0;
            NpcInfo tInfo = null;
            FightInfo fInfo = null;
            // Adds the fight neili of each NPC listed on the stage, counting a repeated NPC once
            // per listing. Every NPC and its fight id must exist, because both lookups are
            // dereferenced.
            for (int i = 0; i < stage.Npcs.Count; i++)
            {
                tInfo = ConfigMgr.Instance.GetNpcInfo(stage.Npcs[i]);
                fInfo = ConfigMgr.Instance.GetFightInfo(tInfo.fight_id);
                rstVal += fInfo.neili;
            }
            return rstVal;
        }

        /// <summary>
        /// 获得指定的内力层级
        /// </summary>
        /// <param name="val"></param>
        public static NeiliInfo GetNeiliInfoByVal(int val)
        {
            // Same running-total walk as GetNeiliInfo, but with >=, so a boundary value stays on
            // the current row. With exp 100 and 200, 100 gives row 1 and 101 gives row 2. Any
            // value of 0 or below returns the first row.
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            int curval = 0;
            foreach (var item in lst.Values)
            {
                curval += item.exp;
                if (curval >= val)
                {
                    return item;
                }
            }
            return null;
        }
        
        public static string GetNeiliDesc(int id)
        {
            // A missing id passes null through, which the overload below turns into an empty
            // string.
            return GetNeiliDesc(ConfigMgr.Instance.GetNeiliInfo(id));
        }
        public static string GetNeiliDesc(NeiliInfo info)
        {
            if(info == null)
            {
                return string.Empty;
            }
            // "0" in the sub fields marks an absent part. The parts are joined with no separator,
            // so level A, sub "0" and progress C give "AC".
            var str = info.level_name;
            if(info.sub_level_name != "0")
            {
                str += info.sub_level_name;
            }
            if (info.sub_level_progress_name != "0")
            {
                str += info.sub_level_progress_name;
            }
            return str;
        }

        #endregion

        #region 任务指引
        
        /// <summary>
        /// Maps a chapter number to its count of stages. It stays null until first built, and
        /// BuildChapterDic replaces it whole, so calling it again picks up changed stage tables.
        /// </summary>
        private static Dictionary<int, int> chapterDic;
        //获得章节内有的关卡数量
        public static void BuildChapterDic()
        {
            chapterDic = new Dictionary<int, int>();
            foreach(var sItm in ConfigMgr.Instance.GetStageInfos().Values)
            {
                // Stages with chapter 0 are left out of every count and of the chapter total.
                if(sItm.chapter == 0)
                {
                    continue;
                }
                if (!chapterDic.ContainsKey(sItm.chapter))
                {
                    chapterDic.Add(sItm.chapter, 1);
                }
                else
                {
                    chapterDic[sItm.chapter]++;
                }
            }
        }
        
        /// <summary>
        /// Builds the cache on first use. A chapter with no stages returns -1.
        /// </summary>
        public static int GetSequenceNum(int chapter)
        {
            if (chapterDic == null)
            {
                BuildChapterDic();
            }
            if (!chapterDic.ContainsKey(chapter))
            {
                return -1;
            }
            else
            {
                return chapterDic[chapter];
            }
        }

        public static int GetChapterNum()
        {
            if (chapterDic == null)
            {
                BuildChapterDic();
            }
            // Counts the distinct nonzero chapters. Gaps in the numbering are not detected.
            return chapterDic.Keys.Count;
        }

        public static int GetNowSequence(int chapter, int now)
        {
            if (chapterDic == null)
            {
                BuildChapterDic();
            }
            int stage = 0;
            // Adds the stage counts of chapters 1 through chapter - 1, then adds now. With counts
            // 10 and 8, chapter 3 and now 2 give 20. The indexer throws KeyNotFoundException if
            // any earlier chapter number has no stages.
            for (int c = 1; c < chapter; c++)
            {
                stage += chapterDic[c];
            }
            stage += now;
            return stage;
        }

        public static int GetAllSequenceNum()
        {
            if (chapterDic == null)
            {
                BuildChapterDic();
            }
            // Sums every cached count, so stages in chapter 0 are not included.
            int nums = 0;
            foreach(var item in chapterDic.Values)
            {
                nums += item;
            }
            return nums;
        }
        #endregion

        #region 挂机/探索相关

        /// <summary>
        /// 拿到一个section组的相关信息
        /// </summary>
        /// <param name="secid"></param>
        /// <returns></returns>
        public static List<MapGridInfo> GetCellsListBySectID(int secid)
        {
            // Returns ConfigMgr's per-section cell list directly.
            return ConfigMgr.Instance.GetCellsBySect(secid);
        }
        
        /// <summary>
        /// 拿到处于一个章节内的所有Section
        /// </summary>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public static List<MapSectionInfo> GetSectionListByChapter(int chapterId)
        {
            // Collects every section whose chapter_id equals chapterId, in table order.
            var mList = new List<MapSectionInfo>();
            foreach (var mInfo in ConfigMgr.Instance.GetMapSectionInfos().Values)
            {
                if (mInfo.chapter_id.Equals(chapterId))
                {
                    mList.Add(mInfo);
                }
            }
            return mList;
        }

        /// <summary>
        /// 拿到处于一个章节内的所有Section
        /// </summary>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public static List<int> GetSectionIDListByChapter(int chapterId)
        {
            // Same filter as GetSectionListByChapter, but keeps only the section ids.
            var mList = new List<int>();
            foreach (var mInfo in ConfigMgr.Instance.GetMapSectionInfos().Values)
            {
                if (mInfo.chapter_id.Equals(chapterId))
                {
                    mList.Add(mInfo.id);
                }
            }
            return mList;
        }
        
        /// <summary>
        /// 获得与一个Cell相邻的所有Cells，因为一个地格内必然存在前置条件
        /// 1）特别指定之前的地格 unlock == 0 => 相邻地格开启
        /// 2) unlock == -1 需要通过一定方式开启，此时不存在相邻节点开启的情况。list.Count == 0
        /// 3) 特殊condition满足
        /// </summary>
        /// <param name="cellid"></param>
        /// <returns></returns>
        public static List<int> GetNeighborCells(int cellid)
        {
            var rst = new List<int>();
            // cellid must exist, because its section and position are read directly.
            var mInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
            var cells = GetCellsListBySectID(mInfo.section_id);
            foreach (var sItem in cells)
            {
                // A Manhattan distance of exactly 1 keeps the up to four orthogonal neighbours in
                // the same section. Diagonals, the cell itself and cells in other sections are
                // excluded.
                if (Math.Abs(sItem.pos_x - mInfo.pos_x) + Math.Abs(sItem.pos_y - mInfo.pos_y) == 1)
                {
                    rst.Add(sItem.id);
                }
            }
            return rst;
        }

        /// <summary>
        /// A missing cell gives an empty list. For the unlock string, "0" means the adjacent cells
        /// and "-1" means none. Anything else is an '&amp;' list of cell ids, so "12&amp;15" gives
        /// [12, 15].
        /// </summary>
        public static List<int> GetUnlockGridCells(int cellid)
        {
            var rst = new List<int>();
            var mInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
            if (mInfo == null)
            {
                return rst;
            }
            if (mInfo.unlock == "0")
            {
                rst = GetNeighborCells(cellid);
            }
            else if (mInfo.unlock != "-1")
            {
                rst = SplitToIntList(mInfo.unlock);
            }
            return rst;
        }
        /// <summary>
        /// 拿到一个地格参与的全部关卡
        /// </summary>
        /// <param name="cellid"></param>
        public static List<int> GetCellLevels(int cellid)
        {
            // level_id holds '&'-separated stage ids. A missing cell gives an empty list.
            var mInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
            if (mInfo == null)
            {
                return new List<int>();
            }
            return SplitToIntList(mInfo.level_id);
        }

        //从一个Cell中根据当前的关卡读取下一关的信息
        public static int GetCellNextLevel(int cellid, int curStage)
        {
            // Returns -1 when the cell has no stages. curStage 1 acts as a start marker and
            // returns the first stage, the last stage returns 0, and an unlisted stage returns -1.
            // With [201, 202, 203]: 1 gives 201, 202 gives 203, 203 gives 0, and 999 gives -1.
            var list = GetCellLevels(cellid);
            if (list.Count == 0)
            {
                return -1;
            }
            if (curStage == 1)
            {
                return list[0];
            }
            if (curStage == list.Last())
            {
                return 0;
            }
            var index = list.IndexOf(curStage);
            if (index < 0)
            {
                return -1;
            }
            else
            {
                return list[index + 1];
            }
        }

        /// <summary>
        /// 获得Cell的关卡信息
        /// </summary>
        /// <param name="cellid"></param>
        /// <returns></returns>
        public static List<StageInfo> GetCellLevelInfos(int cellid)
        {
            var rst = new List<StageInfo>();
            var mInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
            // Trial cells and missing cells return an empty list. Stage lookups are added as
            // returned, without filtering.
            if (mInfo != null && mInfo.category != GridCataDefine.Trial)
            {
                var lst = SplitToIntList(mInfo.level_id);//all the stages' ids
                for (int i = 0; i < lst.Count; i++)
                {
                    rst.Add(ConfigMgr.Instance.GetStageInfo(lst[i]));
                }
            }
            return rst;
        }

        /// <summary>
        /// 寻访一个地格的内力
        /// </summary>
        /// <param name="cellid"></param>
        /// <returns></returns>
        public static int GetCellNeili(int cellid)
        {
            var mInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
            if (mInfo == null)
            {
                return 0;
            }
            int maxVal = 0;
            // Only Challenge and Tower cells get a value: the highest NPC neili among their
            // stages, not the sum. Every other category returns 0.
            if (mInfo.category == GridCataDefine.Challenge || mInfo.category == GridCataDefine.Tower)
            {
                var sInfos = GetCellLevelInfos(cellid);
                int tVal = 0;
                for (int i = 0; i < sInfos.Count; i++)
                {
                    // Every stage listed on the cell must exist, because each entry's id is read
                    // directly.
                    tVal = GetNpcNeili(sInfos[i].id);
                    if (maxVal < tVal)
                    {
                        maxVal = tVal;
                    }
                }
            }
            return maxVal;
        }

        #endregion

        #region Recomposition相关的方法

        //进入合成Table
        public static List<int> GetComposeGroup(int group)
        {
            // Collects the compose ids in the group and sorts them ascending, whatever the table
            // order.
            var rstlst = new List<int>();
            var curdict = ConfigMgr.Instance.GetItemComposeInfos().Values;
            foreach (var item in curdict)
            {
                if (item.group == group)
                {
                    rstlst.Add(item.id);
                }
            }
            rstlst.Sort();
            return rstlst;
        }
        #endregion

        #region 走马灯随机表 ZMD
        public static List<string> GetLampTextByGroup(int gid)
        {
            // Collects the text of every lamp row in the group. The list may be empty.
            var rstlst = new List<string>();
            var curdict = ConfigMgr.Instance.GetLampInfos().Values;
            foreach (var item in curdict)
            {
                if (item.group == gid)
                {
                    rstlst.Add(item.desc);
                }
            }
            return rstlst;
        }
        #endregion

        #region 突破/转生等内阶突破系统

        public static int GetOperTypeOnNeiliID(int neiId)
        {
            // Returns the tier's break_type, or 0 for an unknown id.
            var ninfo = ConfigMgr.Instance.GetNeiliInfo(neiId);
            if (ninfo != null)
            {
                return ninfo.break_type;
            }
            return 0;
        }
        #endregion
        #region 系统解锁相关
        public static string GetSystemUnlockDesc(int sid)
        {
            // The lookup chains unlock row, then condition group, then that group's first
            // condition. A break at any step returns an empty string.
            SystemUnlockInfo inf = ConfigMgr.Instance.GetSystemUnlockInfo(sid);
            if (inf == null)
            {
                return string.Empty;
            }
            CondInfo cond_inf = GetFirstCondition(inf.condition);
            if (cond_inf == null)
            {
                return string.Empty;
            }
            return cond_inf.desc;
        }
        #endregion

        #region 系统解锁相关
        /// <summary>
        /// 拿到一个内力层级组，用于计算转生花费情况
        /// </summary>
        /// <returns></returns>
        public static List<int> GetNeiliLevelLst()
        {
            // The HashSet collapses repeated level ids, and the final sort returns them ascending.
            // For example tiers in levels 2, 1, 2 give [1, 2].
            var lst = ConfigMgr.Instance.GetNeiliInfos();
            var rst = new List<int>();
            var hashval = new HashSet<int>();
            foreach (var item in lst.Values)
            {
                if (!hashval.Contains(item.level_id))
                {
                    hashval.Add(item.level_id);
                }
            }
            foreach (var item in hashval)
            {
                rst.Add(item);
            }
            rst.Sort();
            return rst;
        }
        #endregion
        #region 拿到内力对应的最高品阶化的道具的数据
        /// <summary>
        /// Keeps the largest table key whose neili_id is at or below nlID, treating the keys as
        /// ranks. With key 1 at neili 0 and key 2 at neili 50, nlID 60 gives 2. Returns 0 if
        /// nothing qualifies.
        /// </summary>
        public static int GetHighestRankItem(int nlID)
        {
            int maxrank = 0;
            foreach (var item in ConfigMgr.Instance.GetRankItemInfos())
            {
                if (nlID >= item.Value.neili_id)
                {
                    maxrank = Math.Max(maxrank, item.Key);
                }
            }
            return maxrank;
        }

        //获取大营地建造信息
        public static TentUpgradeInfo GetTUInfo(int category,int level)
        {
            // Returns the first row that matches both category and level, or null.
            foreach(TentUpgradeInfo info in ConfigMgr.Instance.GetTentUpgradeInfos().Values)
            {
                if(info.category==category && info.level == level)
                {
                    return info;
                }
            }
            return null;
        }
        #endregion
    }
}
