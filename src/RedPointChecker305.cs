/*
 * Task red points for function 305. TaskList is indexed by task id, and ids with no config entry
 * are skipped. RedPointChecker3051 lights up for any task with config task_type 1 and state 1, or
 * for any daily activity threshold that has been reached but not claimed. RedPointChecker3052 runs
 * the same task scan for task_type 3 only.
 */
using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;

public class RedPointChecker3051 : RedPointChecker
{
    public RedPointChecker3051(int rpid) : base(rpid)
    {
        
    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(305))
        {
            return false;
        }

        TaskInfo info = null;

        int taskId;
        int state;
        var taskList = player.Profile.TaskList;
        for (int i = 0; i < taskList.Length; i++)
        {
            taskId = i;
            state = taskList[i];
            info = ConfigMgr.Instance.GetTaskInfo(taskId);
            if (info != null && info.task_type == 1 && state == 1)
            {
                return true;
            }
        }

        foreach (var item in ActivityReward.lst)
        {
            if (player.StatisticProfile.Activity_Daily >= item)
            {
                // A reward's claim bit is its position in ActivityReward.lst, so the third
                // threshold is tested against bit 1 << 2 of Activity_Receive_Daily.
                int index = ActivityReward.lst.IndexOf(item);
                if ((player.StatisticProfile.Activity_Receive_Daily & (1 << index)) == 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}

public class RedPointChecker3052 : RedPointChecker
{
    public RedPointChecker3052(int rpid) : base(rpid)
    {

    }

    public override bool DoCheck(Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(305))
        {
            return false;
        }

        TaskInfo info = null;
        int taskId;
        int state;

        int[] taskList = player.Profile.TaskList;
        for (int i = 0; i < taskList.Length; i++)
        {
            taskId = i;
            state = taskList[i];
            info = ConfigMgr.Instance.GetTaskInfo(taskId);
            if (info != null && info.task_type == 3 && state == 1)
            {
                return true;
            }
        }

        return false;
    }
}
