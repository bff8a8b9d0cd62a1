/*
 * Equipment compose red points. RedPointChecker309 asks CheckCanCompose about every equipment
 * subtype from EquipSubtypeDefine while function 309 is active. RedPointChecker3091 also needs
 * function 30901 and shows only until its disposable key is known. RedPointChecker310 applies the
 * same known-key rule under function 310.
 */
using Game.Config;
using DraroTia.Business;
using System.Collections.Generic;
using UnityEngine;

public class RedPointChecker309 : RedPointChecker
{
    public RedPointChecker309(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(309))
        {
            return false;
        }

        List<int> lstType = EquipSubtypeDefine.GetAllTypes();
        return bnCommonHelper.CheckCanCompose(PlayerMgr.Instance.Player, lstType, 100, true);
    }
}

public class RedPointChecker3091 : RedPointChecker
{
    public RedPointChecker3091(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(309))
        {
            return false;
        }

        if (!FuncActivateMgr.Instance.CheckFuncActive(30901))
        {
            return false;
        }

        return !RedPointHelper.Instance.CheckKnown(info.disposable);
    }
}

public class RedPointChecker310 : RedPointChecker
{
    public RedPointChecker310(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(310))
        {
            return false;
        }

        bool bFinal = false;
        // The point stays hidden once RedPointHelper.SetKnown has stored 1 under info.disposable.
        if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = true;
        }

        return bFinal;
    }
}
