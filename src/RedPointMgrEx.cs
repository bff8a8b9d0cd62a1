/*
 * Keeps a dialog registry keyed by prefab name and shows or hides red dots under registered
 * dialogs, the same way RedPointMgr does. Init has no body and both Perform overloads return
 * false, so checks made through this class never show a dot; only SetComp changes the UI.
 */
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using Swift.Lib;

public class RedPoint
{
}

public class RedPointMgrEx
{
    public static RedPointMgr Instance = new RedPointMgr();

    private Dictionary<string, Transform> dicDialogs;
    private Dictionary<int, RedPoint> dicRedPoints;
    
    private Dictionary<int, RedPointChecker> dicCheckers;

    public void Init()
    {
    }

    /// <summary>
    /// Registering the same prefab name again replaces the stored Transform.
    /// </summary>
    public void RegisterDialog(string prefabName, Transform ts)
    {
        if (dicDialogs.ContainsKey(prefabName))
        {
            dicDialogs[prefabName] = ts;
            return;
        }
        dicDialogs.Add(prefabName, ts);
    }

    public void UnRegister(string prefabName)
    {
        if (dicDialogs.ContainsKey(prefabName))
        {
            dicDialogs.Remove(prefabName);
        }
    }

    public bool Perform(int id, Dbase param)
    {
        return false;
    }

    public bool Perform(string prefabname, Dbase param)
    {
        return false;
    }

    /// <summary>
    /// Does nothing when prefabs is empty or the dialog is not registered. Otherwise it finds the
    /// child at the position path.
    /// </summary>
    public void SetComp(RedPointInfo info, bool active)
    {
        if (!string.IsNullOrEmpty(info.prefabs) && dicDialogs.ContainsKey(info.prefabs))
        {
            Transform ts = dicDialogs[info.prefabs].Find(info.position);
            if (ts != null)
            {
                RedPointHelper.Instance.SetRedPointActive(ts, active, new Vector2(info.dev_x, info.dev_y));
            }
        }
    }

    public RedPointChecker GetChecker( int id )
    {
        if (dicCheckers.ContainsKey(id))
        {
            return dicCheckers[id];
        }
        return null;
    }
}
