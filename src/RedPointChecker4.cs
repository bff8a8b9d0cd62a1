/*
 * Red point for function 4. It first returns the base checker's result when that is true. Next it
 * lights up when the player's current neili entry id is at least that of the entry for the grid
 * cell chosen by GetMinIDGrid. Otherwise it falls back to age 10 until the key is known, then to
 * the daily timestamp compared with the last morning refresh.
 */
using Game.Config;

public class RedPointChecker4 : RedPointChecker
{
    public RedPointChecker4(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(4))
        {
            return false;
        }

        bool bFinal = base.DoCheck(db);
        if (bFinal)
        {
            return bFinal;
        }

        NeiliInfo mNeiliInfo = ConfigHelper.GetNeiliInfoByVal(ConfigHelper.GetCellNeili(DraroTia.Business.bnCommonHelper.GetMinIDGrid(player, 1)));
        if (ConfigMgr.Instance.GetNeiliInfo(player.Profile.NeiliID).id >= mNeiliInfo.id)
        {
            return true;
        }

        if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = player.Profile.Age >= 10;
        }
        else if (UnityEngine.PlayerPrefs.HasKey(RedPointKey.MainStage_Daily))
        {
            bFinal = long.Parse(UnityEngine.PlayerPrefs.GetString(RedPointKey.MainStage_Daily)) <= player.Profile.LastMorningRefreshTime;
        }

        return bFinal;
    }
}
