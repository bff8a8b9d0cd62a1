/*
 * Course and skill red points. RedPointChecker307 lights up when fatigue is below the phase limit
 * plus FatigueLimitAdd and some course with a nonzero value is open at the player's age.
 * RedPointChecker3071 finds one skill by the "gid" int and lights up if it exists, is not priv and
 * is not IsCheck. RedPointChecker308 needs age 4 or more; it shows until its disposable key is
 * known, and after that only for a course whose value is not 1, that is open at the current age
 * and costs no more than Money.
 */
using Swift.Lib;
using Game.Config;
using System.Collections.Generic;

public class RedPointChecker307 : RedPointChecker
{
    public RedPointChecker307(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        //疲劳值判断
        PhaseInfo pInfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // Example: fatigue_limit 10 plus FatigueLimitAdd 2 allows fatigue up to 11; at 12 the
        // point is hidden.
        if (player.Profile.Fatigue >= pInfo.fatigue_limit + player.Profile.FatigueLimitAdd)
        {
            return false;
        }

        if (player.Profile.CourseList.Count == 0)
        {
            return false;
        }

        int cId = 0;
        CourseInfo cInfo = null;
        int nAge = player.Profile.Age;
        foreach (KeyValuePair<string, object> kv in player.Profile.CourseList)
        {
            if ((int)kv.Value != 0)
            {
                cId = int.Parse(kv.Key);
                cInfo = ConfigMgr.Instance.GetCourseInfo(cId);
                // The age window is half-open: age_appear 4 with age_disappear 6 counts only at
                // ages 4 and 5.
                if (cInfo.age_appear <= nAge && nAge < cInfo.age_disappear)
                {
                    return true;
                }
            }
        }

        return false;
    }
}

public class RedPointChecker3071 : RedPointChecker
{
    public RedPointChecker3071(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        int gId = db.QueryInt("gid");
        DraroTia.Skill skill = player.SkillMgr.GetSkill_gid(gId);
        if (skill == null)
        {
            return false;
        }
        if (skill.priv)
        {
            return false;
        }
        if (skill.IsCheck)
        {
            return false;
        }
        return true;
    }
}

public class RedPointChecker308 : RedPointChecker
{
    public RedPointChecker308(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (PlayerMgr.Instance.Player.Profile.Age < 4)
        {
            return false;
        }

        bool bFinal = false;
        // CheckKnown is true only after info.disposable has been stored as 1 in PlayerPrefs.
        if (!RedPointHelper.Instance.CheckKnown(info.disposable))
        {
            bFinal = PlayerMgr.Instance.Player.Profile.Age >= 4;
        }
        else
        {
            Dbase left = player.Profile.CourseList;
            int cId;
            CourseInfo cInfo;
            int nAge = PlayerMgr.Instance.Player.Profile.Age;
            foreach (KeyValuePair<string, object> kv in left)
            {
                if ((int)kv.Value != 1)
                {
                    cId = int.Parse(kv.Key);
                    cInfo = ConfigMgr.Instance.GetCourseInfo(cId);
                    if (cInfo.age_appear <= nAge && nAge < cInfo.age_disappear)
                    {
                        if (cInfo.cost_value <= player.Profile.Money)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return bFinal;
    }
}
