/*
 * Building upgrade red points for function 6. RedPointChecker6 returns true when the base check
 * does. Otherwise it scans every code in TentCateDefine.allLst and lights up for the first
 * building that has config, is unlocked, is below its level limit, has an upgrade entry for its
 * level and passes the cost check. RedPointChecker601 runs the same tests on the single code in
 * the "ca" int.
 */
using Swift.Lib;
using Game.Config;
using DraroTia.Business;

public class RedPointChecker6 : RedPointChecker
{
    public RedPointChecker6(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(6))
        {
            return false;
        }

        if (base.DoCheck(db))
        {
            return true;
        }

        //建筑
        foreach (int code in TentCateDefine.allLst)
        {
            TentInfo tInfo = ConfigMgr.Instance.GetTentInfo(code);
            if (tInfo == null)
            {
                continue;
            }
            if (!FuncActivateMgr.Instance.CheckFuncActive(tInfo.system_unlock_id))
            {
                continue;
            }
            int curLevel = player.GrowProfile.GetBuildLevel(code);
            int levelLimit = player.GrowProfile.GetBuildLevelLimit(code);
            // Example: level 3 with limit 3 is skipped, while level 2 with limit 3 goes on to look
            // up the upgrade entry for level 2.
            if (curLevel == levelLimit)
            {
                continue;
            }

            TentUpgradeInfo tuInfo = ConfigHelper.GetTUInfo(code, curLevel);
            if (tuInfo == null)
            {
                continue;
            }

            // A null or empty string from CostMgr.Check counts as affordable; any other text
            // blocks the upgrade.
            if (string.IsNullOrEmpty(DraroTia.CostMgr.Instance.Check(player, tuInfo.require_type, tuInfo.require_num)))
            {
                return true;
            }
        }

        return false;
    }
}

public class RedPointChecker601 : RedPointChecker
{
    public RedPointChecker601(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(6))
        {
            return false;
        }

        int code = db.QueryInt("ca");
        //是否未解锁
        TentInfo tInfo = ConfigMgr.Instance.GetTentInfo(code);
        if (tInfo == null || !FuncActivateMgr.Instance.CheckFuncActive(tInfo.system_unlock_id))
        {
            return false;
        }

        //是否已达上限
        int curLevel = player.GrowProfile.GetBuildLevel(code);
        int levelLimit = player.GrowProfile.GetBuildLevelLimit(code);
        if (curLevel == levelLimit)
        {
            return false;
        }

        //是否达到升级条件
        TentUpgradeInfo tuInfo = ConfigHelper.GetTUInfo(code, curLevel);
        if (tuInfo == null)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(DraroTia.CostMgr.Instance.Check(player, tuInfo.require_type, tuInfo.require_num)))
        {
            return false;
        }

        return true;
    }
}
