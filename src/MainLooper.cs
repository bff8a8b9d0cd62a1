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
            int count;
            lock (actionList)
            {
                count = actionList.Count;
            }
            // Actions are run after the lock is released; actions queued while running
            // are handled on the next Scan, as are those left when an action throws.
            for (int i = 0; i < count; ++i)
            {
                Action action;
                lock (actionList)
                {
                    action = actionList.Dequeue();
                }
                if (action != null)
                    action();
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
