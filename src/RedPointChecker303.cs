/*
 * Gongfa upgrade red points for function 303, built as a chain of checkers that mgr looks up by
 * id. RedPointChecker303 walks the player's GongfaList and asks checker 3031 about each gongfa id,
 * stopping at the first true. Checkers 3031, 30312 and 30313 all delegate to 30311, which does the
 * real per-gongfa test on the "gfid" int in db. That test lights up only when the gongfa is below
 * full progress, is active or has its condition met, and the next point's cost can be paid.
 */
using Swift.Lib;
using Game.Config;
using System.Collections.Generic;
using DraroTia.Business;

public class RedPointChecker303 : RedPointChecker
{
    public RedPointChecker303(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(303))
        {
            return false;
        }

        // A GongfaPoint of 200 or less hides the point before any gongfa is examined.
        if (player.GrowProfile.GongfaPoint <= 200)
        {
            return false;
        }
        bool bFinalResult = false;
        int gfId = 0;
        // One Dbase is reused for every gongfa; Set overwrites "gfid" before each delegated check,
        // so the chain always reads the current id.
        Dbase db_para = new Dbase();
        db_para.Add("gfid", gfId);
        RedPointChecker gfChecker = mgr.GetChecker(3031);
        if (gfChecker != null)
        {
            foreach (KeyValuePair<string, object> kv in player.GrowProfile.GongfaList)
            {
                // GongfaList keys are gongfa ids stored as strings, and int.Parse throws on a
                // non-numeric key.
                gfId = int.Parse(kv.Key);
                db_para.Set("gfid", gfId);
                if (gfChecker.DoCheck(db_para))
                {
                    bFinalResult = true;
                    break;
                }
            }
        }

        return bFinalResult;
    }
}

public class RedPointChecker3031 : RedPointChecker
{
    public RedPointChecker3031(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        RedPointChecker chk = mgr.GetChecker(30311);
        return chk == null ? false : chk.DoCheck(db);
    }
}

public class RedPointChecker30311 : RedPointChecker
{
    const int ItemID = 3201;
    public RedPointChecker30311(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(303))
        {
            return false;
        }

        int id = db.QueryInt("gfid");
        int progress = player.GrowProfile.GetGongfaProgress(id);

        //是否升级至满
        if (ConfigHelper.IsGongfaFull(id, progress))
        {
            return false;
        }

        //条件满足否
        GongfaInfo gfInfo = ConfigMgr.Instance.GetGongfaInfo(id);
        // The gongfa fails here only when both tests fail: its progress is not active and its
        // condition group is not met.
        if (!bnCommonHelper.IsGongfaActive(progress) &&
            !bnCommonHelper.IsCondGpActive(player, gfInfo.condition))
        {
            return false;
        }

        //材料足否
        int gfeId = bnCommonHelper.GetNextGongfaPoint(gfInfo.grade, progress);
        GongfaEffectInfo gfeInfo = ConfigMgr.Instance.GetGongfaEffectInfo(gfeId);
        // Points with key_point 1 are paid with stuff ItemID; all others are paid from
        // GongfaPoint. Example: gongfa_point 50 against GongfaPoint 40 returns false.
        if (gfeInfo.key_point == 1)
        {
            if (gfeInfo.item_num > bnCommonHelper.GetStuffCount(player, ItemID, false))
            {
                return false;
            }
        }
        else if (gfeInfo.gongfa_point > player.GrowProfile.GongfaPoint)
        {
            return false;
        }

        return true;
    }
}

public class RedPointChecker30312 : RedPointChecker
{
    public RedPointChecker30312(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(303))
        {
            return false;
        }

        RedPointChecker chk = mgr.GetChecker(30311);
        return chk == null ? false : chk.DoCheck(db);
    }
}

public class RedPointChecker30313 : RedPointChecker
{
    public RedPointChecker30313(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(303))
        {
            return false;
        }

        RedPointChecker chk = mgr.GetChecker(30311);
        return chk == null ? false : chk.DoCheck(db);
    }
}
