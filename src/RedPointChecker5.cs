/*
 * Item red points for function 5. RedPointChecker5 returns true when the base check does.
 * Otherwise it lights up for any stuff that is unused, has a nonzero count, is not id 7 or 8, has
 * its condition group met and reports CanUse. RedPointChecker501 finds one stuff by the "token"
 * string and applies the id, condition and CanUse rules to it.
 */
using Swift.Lib;
using Game.Config;
using DraroTia.Business;

public class RedPointChecker5 : RedPointChecker
{
    public RedPointChecker5(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(5))
        {
            return false;
        }

        //默认的修炼
        if (base.DoCheck(db))
        {
            return true;
        }

        //物品
        foreach (DraroTia.Stuff content in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            //不显示已用过的物品，和特殊物品
            if (!content.Used && content.Count != 0 &&
                content.id != 7 && content.id != 8 &&
                bnCommonHelper.IsCondGpActive(PlayerMgr.Instance.Player, content.stInfo.condition) && content.CanUse())
            {
                return true;
            }
        }

        return false;
    }
}

public class RedPointChecker501 : RedPointChecker
{
    public RedPointChecker501(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(5))
        {
            return false;
        }

        string token = db.QueryString("token");
        // An unknown token, or an object that is not a Stuff, becomes null through as and returns
        // false.
        DraroTia.Stuff stuff = player.StuffMgr.Query(token) as DraroTia.Stuff;
        if (stuff == null)
        {
            return false;
        }

        //不显示特殊物品
        if (stuff.id == 7 || stuff.id == 8)
        {
            return false;
        }
        if (!bnCommonHelper.IsCondGpActive(PlayerMgr.Instance.Player, stuff.stInfo.condition))
        {
            return false;
        }

        return stuff.CanUse();
    }
}
