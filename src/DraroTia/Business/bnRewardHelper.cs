/*
 * Turns a reward id's config rows into bonus Dbase entries built by BonusUtil or into short text
 * lines. It also renders a list of bonus entries as rich text, one line per entry.
 */
using Game.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Swift.Lib;

namespace DraroTia.Business
{
    /// <summary>
    /// 文件描述: 奖励次数库
    /// </summary>
    public static class bnRewardHelper
    {
        /// <summary>
        /// One Dbase per config row, in config order.
        /// </summary>
        public static List<Dbase> GetRewards(int rewardID)
        {
            var lst = new List<Dbase>();
            var rewardLst = ConfigHelper.GetRewardList(rewardID);
            for (int i = 0; i < rewardLst.Count; i++)
            {
                var rinfo = rewardLst[i];
                lst.Add(BonusUtil.BuildBonus(rinfo.reward_type, rinfo.reward_count, rinfo.reward_result_id));
            }
            return lst;
        }

        public static List<string> GetRewardDesc(int rewardID)
        {
            var lst = new List<string>();
            var rewardLst = ConfigHelper.GetRewardList(rewardID);
            for (int i = 0; i < rewardLst.Count; i++)
            {
                var rinfo = rewardLst[i];
                // The sign comes from reward_count and the absolute value follows, after the bonus
                // name and a space: −5 becomes "-5" and 0 becomes "+0".
                lst.Add(string.Format("{0} {1}{2}", BonusType.GetBonusName(rinfo.reward_type), rinfo.reward_count >= 0 ? "+" : "-", Math.Abs(rinfo.reward_count)));
            }
            return lst;
        }

        /// <summary>
        /// Joins the text lines with sp, e.g. ", ".
        /// </summary>
        public static string GetRewardDesc(int rewardID,string sp)
        {
            var lst = GetRewardDesc(rewardID);
            return string.Join(sp, lst);
        }
        /// <summary>
        /// Reads type, num and para from each entry. Hero and item entries look up the name and its
        /// rank color and wrap the name in a color tag; other types print the bonus name with the
        /// signed num. Entries are separated by line breaks, with none after the last.
        /// </summary>
        public static string GetRewardStr(List<Dbase> lst)
        {
            var sb = new StringBuilder();
            int type, num, para;
            HeroInfo hinfo = null;
            RankInfo rinfo = null;
            ItemInfo iinfo = null;
            for (int i = 0; i < lst.Count; i++)
            {
                type = lst[i].QueryInt("type");
                num = lst[i].QueryInt("num");
                para = lst[i].QueryInt("para");
                switch (type)
                {
                    // para is the hero id here, and num is not shown.
                    case 21:
                        hinfo = ConfigMgr.Instance.GetHeroInfo(para);
                        rinfo = ConfigMgr.Instance.GetRankInfo(hinfo.rank);
                        sb.Append(string.Format("<color=#{0}>{1}</color>", rinfo.color, hinfo.name));
                        break;
                    case 22:
                        iinfo = ConfigMgr.Instance.GetItemInfo(para);
                        rinfo = ConfigMgr.Instance.GetRankInfo(iinfo.rank);
                        sb.Append(string.Format("<color=#{0}>{1}</color>+{2}", rinfo.color, iinfo.name, num));
                        break;
                    default:
                        // A negative num already carries its minus sign, so only zero and positive
                        // values get an explicit plus.
                        if (num < 0)
                        {
                            sb.Append(string.Format("{0}{1}", BonusType.GetBonusName(type), num));
                        }
                        else
                        {
                            sb.Append(string.Format("{0}+{1}", BonusType.GetBonusName(type), num));
                        }
                        break;
                }
                if (i != lst.Count - 1)
                {
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }
    }
}
