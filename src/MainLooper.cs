using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//主线程事件队列
public class MainLooper
{
    /// <summary>
    /// Actions queued from any thread run on the thread that calls Scan.
    /// </summary>
    protected Queue<Action> actionList;

    private MainLooper()
    {
        actionList = new Queue<Action>();
    }

    public void Scan()
    {
        if (actionList.Count != 0)
        {
            lock (actionList)
            {
                while (actionList.Count > 0)
                {
                    // Actions are run while the lock is held, so an action that calls Execute
                    // re-enters the same lock on the same thread.
                    Action action = actionList.Dequeue();
                    if (action != null)
                        action();
                }
                actionList.Clear();
            }
        }
    }

    public void Execute(Action action)
    {
        lock (actionList)
        {
            actionList.Enqueue(action);
        }
    }

    public static MainLooper Instance = new MainLooper();
}
