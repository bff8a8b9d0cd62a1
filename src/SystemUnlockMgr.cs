/*
 * Runs registered actions when feature unlock conditions become met. Each unlock id maps to an
 * action, tied to the first condition in that id's config. RegisterFunc runs the action at once if
 * the condition is already met. Later, a listener on the GrowProfile field cond compares the old
 * and new condition arrays and fires on a change from 0 to 1. Each firing also shows the
 * configured arrow hint unless a PlayerPrefs flag set by SetKnown marks it as seen. Init must run
 * before RegisterFunc.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using Swift;

/// <summary>
/// 功能解锁管理
/// </summary>
public class SystemUnlockMgr
{
    public static SystemUnlockMgr Instance = new SystemUnlockMgr();

    /// <summary>
    /// Maps an unlock id to a multicast action. An id is added only after its config and condition
    /// lookups both succeed.
    /// </summary>
    private Dictionary<int, Action> dicUnlock;

    public void Init()
    {
        dicUnlock = new Dictionary<int, Action>();
        PlayerMgr.Instance.Player.GrowProfile.AddListener("cond", OnCondChangedFunc);
    }

    /// <summary>
    /// 注册功能
    /// </summary>
    public void RegisterFunc( int id, Action  OnUnlock )
    {
        SystemUnlockInfo info =  ConfigMgr.Instance.GetSystemUnlockInfo(id);
        if (info == null)
        {
            LogHelper.Log(string.Format( "SystemUnlockInfo出错,id{0}", id));
            return;
        }

        CondInfo condition = ConfigHelper.GetFirstCondition(info.condition);
        if(condition == null)
        {
            LogHelper.Log( string.Format( "CondInfo出错,id{0}", info.condition));
            return;
        }

        //增加到字典组
        if( dicUnlock.ContainsKey(id) == false )
        {
            dicUnlock.Add(id, OnUnlock);
        }
        else
        {
            // Removing and then adding the same delegate keeps a single copy, so registering one
            // handler twice does not run it twice. A different handler is combined with the
            // existing ones.
            dicUnlock[id] -= OnUnlock;
            dicUnlock[id] += OnUnlock;
        }

        //是否解锁调用
        int state = PlayerMgr.Instance.Player.GrowProfile.GetCondState( condition.id );
        // State 1 means met, so a feature already unlocked when registered fires straight away.
        if (state == 1)
        {
            OnUnlock?.Invoke();
            ShowFuncArrow(id);
        }
    }

    //接收consid数组
    void OnCondChangedFunc( object oldVal, object newVal )
    {
        if (dicUnlock.Count == 0)
        {
            return;
        }

        // Both arrays are indexed by condition id. An id beyond either array's length throws, and
        // nothing here catches it.
        int[] oldVals = (int[])oldVal;
        int[] newVals = (int[])newVal;

        foreach (int dlgID in dicUnlock.Keys)
        {
            SystemUnlockInfo info = ConfigMgr.Instance.GetSystemUnlockInfo(dlgID);
            if (info == null)
                continue;

            CondInfo condition = ConfigHelper.GetFirstCondition(info.condition);
            if (condition == null)
                continue;

            int nValOld = oldVals[condition.id];
            int nValNew = newVals[condition.id];

            // Only a change from 0 to 1 fires. A change from 1 to 1 or to any other value does
            // not.
            if (nValOld == 0 && nValNew == 1)
            {
                dicUnlock[dlgID]?.Invoke();
                ShowFuncArrow(dlgID);
            }
        }    
    }
    
    /// <summary>
    /// 显示功能解锁的箭头提示
    /// </summary>
    public void ShowFuncArrow(int dlgID)
    {
        ArrowInfo info = ConfigMgr.Instance.GetArrowInfo(dlgID);
        if (info == null)
        {
            return;
        }

        // A known arrow is actively hidden, not just left alone.
        if (CheckKnown(dlgID))
        {
            RedPointMgr.Instance.SetArrow(info, false);
            return;
        }

        RedPointMgr.Instance.SetArrow(info, true);
    }

    /// <summary>
    /// 是否已查看过箭头
    /// </summary>
    public bool CheckKnown(int dlgID)
    {
        string key = "Func" + dlgID.ToString();
        // A missing key counts as not known. For example, id 12 is stored under Func12.
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1;
    }

    /// <summary>
    /// 记录显示箭头
    /// </summary>
    public void SetKnown(int dlgID)
    {
        string key = "Func" + dlgID.ToString();
        PlayerPrefs.SetInt(key, 1);
    }

    /// <summary>
    /// 获取功能解锁描述
    /// </summary>
    public string GetFuncTip(int dlgID)
    {
        
        SystemUnlockInfo info =  ConfigMgr.Instance.GetSystemUnlockInfo(dlgID);
        if (info != null)
        {
            CondInfo condition = ConfigHelper.GetFirstCondition(info.condition);
            if (condition == null)
            {
                return string.Empty;
            }

            return condition.desc;
        }

        return string.Empty;
    }

    /// <summary>
    /// 得到下一个功能解锁描述
    /// 按顺序，返回第一个没有解锁的条件描述
    /// </summary>
    /// <returns></returns>
    public string GetFuncTip()
    {
        Dictionary<int, SystemUnlockInfo> dicSystemUnlockInfo = ConfigMgr.Instance.GetSystemUnlockInfos();
        List<SystemUnlockInfo> ls = new List<SystemUnlockInfo>();
        foreach (var value in dicSystemUnlockInfo.Values)
        {
            // Entries with sort 0 are left out of the ordered tip search. Entries with equal sort
            // values have no fixed order after sorting.
            if (value.sort != 0)
            {
                ls.Add(value);
            }
        }

        ls.Sort((SystemUnlockInfo a, SystemUnlockInfo b) => {
            return a.sort.CompareTo(b.sort);
        });

        for (int i = 0; i < ls.Count; i++)
        {
            CondInfo condition = ConfigHelper.GetFirstCondition(ls[i].condition);
            if (condition == null)
            {
                continue;
            }

            //是否已解锁
            int state = PlayerMgr.Instance.Player.GrowProfile.GetCondState( condition.id );
            // Returns the first unmet condition in sort order. It returns an empty string when all
            // are met or none has a sort value.
            if ( state != 1 )
            {
                return condition.desc;
            }
        }

        return string.Empty;
    }
}
