/*
 * Sign-in red point for function 304. It counts the days from registration to today and lights up
 * when any configured sign day up to today still has a clear bit in Profile.Sign.
 */
using Swift.Lib;
using Swift;
using Game.Config;
using System.Collections.Generic;

public class RedPointChecker304 : RedPointChecker
{
    public RedPointChecker304(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(304))
        {
            return false;
        }

        Dictionary<int, SignInfo> dic = ConfigMgr.Instance.GetSignInfos();
        System.DateTime dtToday = TimeUtil.GetTodayDate();
        int nDays = TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(player.Profile.RegisterTime), dtToday);
        foreach (int day in dic.Keys)
        {
            // Example: a player registered today gives nDays 0, so only day keys of 1 or less
            // pass, and day 1 lights up until bit 1 << 1 is set.
            if ((day - (nDays + 1)) <= 0)   // 1 is today
            {
                if ((player.Profile.Sign & (1 << day)) == 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
