/*
 * Keeps on/off flags per dialog and state, such as the red-dot markers listed in MainDlgState, and
 * notifies listeners when a flag is set. Both dictionaries use the key dlgID*100+state.
 * SetDlgState stores the flag and, while the manager is active, passes it to the listeners for
 * that key. Init clears both tables, and SetActive(false) stops notifications while still
 * recording states.
 */
using System;
using System.Collections.Generic;
using Swift.Lib;

//Dlg状态管理器
public class MainDlgState
{
    //1 - 英雄按钮是否红点
    public const int hero = 1;       
    //2 - 商店按钮是否红点
    public const int shop = 2;
    //3 - 武道界面按钮是否红点
    public const int practice = 3;     
    //4 - 比试武者界面按钮是否红点
    public const int bishi = 4;        
    //5 - 背包界面按钮是否红点
    public const int pack = 5;
    //6 - 门派帐篷界面按钮是否红点
    public const int tent = 6;
}

public class DlgStateMgr
{
    /// <summary>
    /// Combined delegate per key; a key keeps its entry, possibly null, after all of its listeners
    /// are removed.
    /// </summary>
    private Dictionary<int, Action<bool>> listenerDic = new Dictionary<int, System.Action<bool>>();
    private Dictionary<int, bool> stateDic = new Dictionary<int, bool>();
    private bool isActive = true; //界面是否激活

    public static DlgStateMgr Instance = new DlgStateMgr();

    /// <summary>
    /// The kinds of window a state belongs to: Select is the main screen's selected tab (MainDlgState),
    /// the 0 that DlgPractice, DlgHeroInfo and MapDlg listen on.
    /// </summary>
    public static class enumWinType
    {
        public const int Select = 0;
    }

    private int GetKey(int id, int state)
    {
        // Examples: dialog 0 with state 3 gives key 3, and dialog 2 with state 5 gives 205. States
        // must stay within 0 to 99 so that keys of different dialogs stay distinct.
        return id * 100 + state;
    }

    public void Init()
    {
        listenerDic.Clear();
        stateDic.Clear();
    }

    public void AddListener(int dlgID, int state, Action<bool> action)
    {
        int key = this.GetKey(dlgID, state);
        if (!listenerDic.ContainsKey(key))
        {
            listenerDic.Add(key, null);
        }

        // Removing before adding keeps a single copy when the same action is added more than once.
        listenerDic[key] -= action;
        listenerDic[key] += action;
    }

    public void RemoveListener(int dlgID, int state, Action<bool> action)
    {
        int key = this.GetKey(dlgID, state);
        if (listenerDic.ContainsKey(key))
        {
            listenerDic[key] -= action;
        }
    }

    private void Dispatch(int dlgID, int state, bool isOn)
    {
        int key = this.GetKey(dlgID, state);
        if (listenerDic.ContainsKey(key))
        {
            // A key can exist with a null delegate once every listener was removed, so it is
            // checked before invoking.
            if (listenerDic[key] != null)
            {
                listenerDic[key](isOn);
            }
        }
    }

    public void SetDlgState(int dlgID, int state, bool isOn)
    {
        int key = this.GetKey(dlgID, state);
        if (!stateDic.ContainsKey(key))
        {
            stateDic.Add(key, false);
        }
        stateDic[key] = isOn;

        // While inactive the value is still stored but listeners are not called, and nothing
        // replays it when SetActive(true) is called later.
        if (isActive)
            this.Dispatch(dlgID, state, isOn);
    }

    public void SetActive(bool active)
    {
        isActive = active;
    }
}
