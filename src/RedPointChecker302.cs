/*
 * Two red-point checkers for function 302, and each returns false while that function is inactive.
 * RedPointChecker302 lights up in two cases: the skill tree is not fully open and the next floor's
 * condition group is met, or any configured skill group can be learned. RedPointChecker3021 tests
 * one skill, looked up by the "token" string in db, and lights up only if it exists, is not priv
 * and is not IsCheck.
 */
using Swift.Lib;
using Game.Config;
using DraroTia.Business;

public class RedPointChecker302 : RedPointChecker
{
    public RedPointChecker302(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(302))
        {
            return false;
        }

        //是否解锁下一层
        if (!bnCommonHelper.IsSkTreeAllOpen(player))
        {
            int nextFloor = bnCommonHelper.GetCurSkillFloor(player) + 1;
            SkillTreeFloorInfo stfInfo = ConfigMgr.Instance.GetSkillTreeFloorInfo(nextFloor);
            // A missing config entry for the next floor skips to the learnable-skill scan instead
            // of reading its condition.
            if (stfInfo != null &&
                bnCommonHelper.IsCondGpActive(player, stfInfo.condition))
            {
                return true;
            }
        }

        //是否有可领悟技能
        foreach (SkillTreeInfo sInfo in ConfigMgr.Instance.GetSkillTreeInfos().Values)
        {
            if (bnCommonHelper.CanSkillLearned(player, sInfo.skill_group))
            {
                return true;
            }
        }

        return false;
    }
}

public class RedPointChecker3021 : RedPointChecker
{
    public RedPointChecker3021(int rpid) :
        base(rpid)
    {
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(302))
        {
            return false;
        }

        string token = db.QueryString("token");
        DraroTia.Skill skill = player.SkillMgr.Query(token) as DraroTia.Skill;
        if (skill == null)
        {
            return false;
        }
        if (skill.priv)
        {
            return false;
        }
        return !skill.IsCheck;
    }
}
