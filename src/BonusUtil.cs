/*
 * Builds and post-processes reward lists, where each reward is a Dbase with "type", "num" and
 * "para" keys. StackBonus merges item rewards by item id and re-splits them by the configured
 * stack size. CleanBonus keeps one item per compose group from the config. Both read item data
 * from ConfigMgr.Instance, so the config must be loaded before either runs.
 */
using System.Collections.Generic;
using Swift.Lib;
using Game.Config;

public class BonusUtil
{
    /// <summary>
    /// para defaults to 0; for item rewards StackBonus reads the item id from para.
    /// </summary>
    public static Dbase BuildBonus(int type, int num, int para = 0)
    {
        return new Dbase()
        {
            { "type",   type },
            { "num",    num },
            { "para",   para },
        };
    }

    /// <summary>
    /// 堆叠道具
    /// </summary>
    public static List<Dbase> StackBonus(List<Dbase> bonusLst)
    {
        // Keyed by item id (para); the value is the running total across all item entries with
        // that id.
        Dictionary<int, int> stackDic = new Dictionary<int, int>();
        List<Dbase> normalLst = new List<Dbase>();
        foreach(Dbase item in bonusLst)
        {
            int type = item.QueryInt("type");
            int num = item.QueryInt("num");
            int para = item.QueryInt("para");
            // Non-item rewards pass through in their original order, ahead of every re-emitted
            // item entry.
            if(type != BonusType.Item)
            {
                normalLst.Add(item);
                continue;
            }

            if(stackDic.ContainsKey(para))
            {
                stackDic[para] += num;
            }
            else
            {
                stackDic.Add(para, num);
            }
        }

        var itor = stackDic.GetEnumerator();
        while(itor.MoveNext())
        {
            var curElem = itor.Current;

            int id = curElem.Key;
            int total = curElem.Value;
            int maxCnt = ConfigMgr.Instance.GetItemInfo(id).stacked;
            // Splits a total into full stacks plus a remainder: total 25 with stacked 10 gives
            // entries of 10, 10 and 5, and a total equal to stacked gives one entry.
            while(total > maxCnt)
            {
                normalLst.Add(BonusUtil.BuildBonus(BonusType.Item, maxCnt, id));
                total -= maxCnt;
            }

            normalLst.Add(BonusUtil.BuildBonus(BonusType.Item, total, id));
        }

        return normalLst;
    }

    /// <summary>
    /// 清理互斥道具
    /// </summary>
    public static List<Dbase> CleanBonus(List<Dbase> bonusLst)
    {
        // Null or empty input yields a new empty list rather than the argument.
        if (bonusLst == null || bonusLst.Count == 0)
        {
            return new List<Dbase>();
        }

        Dictionary<int, Dbase> cleanDic = new Dictionary<int, Dbase>();
        // Iterates a copy because the loop removes entries from bonusLst itself, and that same
        // list is returned, so the caller's list is changed in place.
        List<Dbase> tempLst = new List<Dbase>(bonusLst);
        foreach (var item in tempLst)
        {
            int id = item.QueryInt("para");
            var composeInfo = ConfigMgr.Instance.GetItemComposeInfo(id);
            if (composeInfo == null)
                continue;

            int group = composeInfo.group;
            if (!cleanDic.ContainsKey(group))
            {
                cleanDic.Add(group, item);
            }
            else if(cleanDic[group].QueryInt("para") > id)
            {
                // The kept entry has a higher id, so this one is dropped; with a higher or equal
                // id the branch below replaces the kept one instead, so each group ends with its
                // highest para.
                bonusLst.Remove(item);
            }
            else
            {
                bonusLst.Remove(cleanDic[group]);
                cleanDic[group] = item;
            }
        }

        return bonusLst;
    }
}
