/*
 * Red points for main stage, tower, AFK and map sections, plus one-time hints for failure popups.
 * The stage and tower checkers use one order: gates first, then a neili comparison with the stage
 * NPC when db asks for "nl" 1, else a first-time flag, else a daily PlayerPrefs timestamp.
 * Checkers 4032 and 4033 delegate to 4031, 405 and 406 read the stored "NewSection" int, and each
 * 4060x checker pairs one function gate with one Fail key.
 */
using Swift.Lib;
using Game.Config;
using DraroTia;
using UnityEngine;

public class RedPointChecker4011 : RedPointChecker
{
    public RedPointChecker4011(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (PlayerMgr.Instance.Player.Profile.Age < 10)
        {
            return false;
        }

        //结束判断
        if (ConfigHelper.IsLastStage(PlayerMgr.Instance.Player.Profile.MainStage, 1))
        {
            return false;
        }

        bool bFinal = false;
        // A null db skips the neili test and goes on to the known-key branches. Example: base
        // neili 120 against NPC 100 returns true, but a tie returns false.
        if (db != null && db.QueryInt("nl") == 1)
        {
            int plval = PlayerMgr.Instance.Player.Profile.GetNeiliVal_base();
            int npcval = ConfigHelper.GetNpcNeili(PlayerMgr.Instance.Player.Profile.MainStage);
            bFinal = plval > npcval;
        }
        else if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = PlayerMgr.Instance.Player.Profile.Age >= 10;
        }
        else if (UnityEngine.PlayerPrefs.HasKey(RedPointKey.MainStage_Daily))
        {
            // The daily key holds a time string written by RedPointHelper.SetTime, and the point
            // returns once LastMorningRefreshTime reaches it. With no key stored, bFinal stays
            // false, and long.Parse throws on a non-numeric string.
            bFinal = long.Parse(UnityEngine.PlayerPrefs.GetString(RedPointKey.MainStage_Daily)) <= player.Profile.LastMorningRefreshTime;
        }

        return bFinal;
    }
}

public class RedPointChecker402 : RedPointChecker
{
    public RedPointChecker402(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage < 261)
        {
            return false;
        }

        if (ConfigHelper.IsLastStage(PlayerMgr.Instance.Player.Profile.TowerStage, 2))
        {
            return false;
        }

        // A daily tower pass count of 50 or more hides the point, whatever the branches below
        // would return.
        if (PlayerMgr.Instance.Player.StatisticProfile.TowerPassTime_Daily >= 50)
        {
            return false;
        }

        bool bFinal = false;
        if (db != null && db.QueryInt("nl") == 1)
        {
            int plval = PlayerMgr.Instance.Player.Profile.GetNeiliVal_base();
            int npcval = ConfigHelper.GetNpcNeili(PlayerMgr.Instance.Player.Profile.TowerStage);
            bFinal = plval > npcval;
        }
        else if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = PlayerMgr.Instance.Player.Profile.MainStage >= 261;
        }
        else if (UnityEngine.PlayerPrefs.HasKey(RedPointKey.TowerStage_Daily))
        {
            bFinal = long.Parse(UnityEngine.PlayerPrefs.GetString(RedPointKey.TowerStage_Daily)) <= player.Profile.LastMorningRefreshTime;
        }
        return bFinal;
    }
}

public class RedPointChecker4031 : RedPointChecker
{
    public RedPointChecker4031(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        //下面的功能开启否
        bool bFinal = false;
        // This point shows only until info.disposable is marked known, and db is ignored.
        if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = true;
        }
        return bFinal;
    }
}

public class RedPointChecker4032 : RedPointChecker
{
    public RedPointChecker4032(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        //下面的功能开启否
        RedPointChecker chk = mgr.GetChecker(4031);
        // A null checker from mgr reads as false, so when 4031 is registered, 4032 and 4033 give
        // the same result as 4031.
        return chk == null ? false : chk.DoCheck(db);
    }
}

public class RedPointChecker4033 : RedPointChecker
{
    public RedPointChecker4033(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        //下面的功能开启否
        RedPointChecker chk = mgr.GetChecker(4031);
        return chk == null ? false : chk.DoCheck(db);
    }
}

public class RedPointChecker404 : RedPointChecker
{
    public RedPointChecker404(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(404))
        {
            return false;
        }

        long now = Swift.TimeUtil.GetTime();
        // The gap must exceed 1200000 in GetTime's units, so a gap of exactly 1200000 still
        // returns false.
        return now - player.Profile.AFKLastGetTime > 1200000L;
    }
}

public class RedPointChecker405 : RedPointChecker
{
    public RedPointChecker405(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(407))
        {
            return false;
        }

        if (!PlayerPrefs.HasKey("NewSection"))
        {
            return false;
        }

        int num = PlayerPrefs.GetInt("NewSection");
        // A stored section of 1 never lights up. Any other section lights up once NeiliID reaches
        // its require; for example, require 5 with NeiliID 5 returns true.
        if (num == 1)
        {
            return false;
        }

        MapSectionInfo info = ConfigMgr.Instance.GetMapSectionInfo(num);
        if (info == null)
        {
            return false;
        }

        if (PlayerMgr.Instance.Player.Profile.NeiliID >= info.require)
        {
            return true;
        }

        return false;
    }
}

public class RedPointChecker406 : RedPointChecker
{
    public RedPointChecker406(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        PlayerData player = PlayerMgr.Instance.Player;

        bool result = true;

        // PlayerPrefs.GetInt returns 0 when NewSection is not stored, so db's "id" is then
        // compared with 0.
        if (PlayerPrefs.GetInt("NewSection") != db.QueryInt("id"))
        {
            return false;
        }

        MapSectionInfo info = ConfigMgr.Instance.GetMapSectionInfo(db.QueryInt("id"));
        if (info == null)
        {
            return false;
        }

        // result starts true, and only this requirement can clear it.
        if (player.Profile.NeiliID < info.require)
        {
            result = false;
        }

        return result;
    }
}

/// <summary>
/// 失败弹窗统一处理
/// </summary>
public class RedPointChecker40601 : RedPointChecker
{
    public RedPointChecker40601(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        // Each 4060x checker shows while its function is active and its Fail key has not been
        // stored as 1; SetKnown on that key hides it.
        if (FuncActivateMgr.Instance.CheckFuncActive(301) && !RedPointHelper.Instance.CheckKnown(RedPointKey.FailToMl))
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// 失败弹窗统一处理
/// </summary>
public class RedPointChecker40602 : RedPointChecker
{
    public RedPointChecker40602(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        // Function 1 gates both this checker and 40604, which differ only in the key they read.
        if (FuncActivateMgr.Instance.CheckFuncActive(1) && !RedPointHelper.Instance.CheckKnown(RedPointKey.FailToEquip))
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// 失败弹窗统一处理
/// </summary>
public class RedPointChecker40603 : RedPointChecker
{
    public RedPointChecker40603(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (FuncActivateMgr.Instance.CheckFuncActive(303) && !RedPointHelper.Instance.CheckKnown(RedPointKey.FailToXinfa))
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// 失败弹窗统一处理
/// </summary>
public class RedPointChecker40604 : RedPointChecker
{
    public RedPointChecker40604(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (FuncActivateMgr.Instance.CheckFuncActive(1) && !RedPointHelper.Instance.CheckKnown(RedPointKey.FailToSkill))
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// 失败弹窗统一处理
/// </summary>
public class RedPointChecker40605 : RedPointChecker
{
    public RedPointChecker40605(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (FuncActivateMgr.Instance.CheckFuncActive(309) && !RedPointHelper.Instance.CheckKnown(RedPointKey.FailToCompose))
        {
            return true;
        }

        return false;
    }
}
