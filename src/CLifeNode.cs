/*
 * Drives one HP bar with two timed acts. ChangeLife applies a change at once and schedules its
 * callback with a zero delay. ChangeLifeDelay applies the change and calls back after 0.3 seconds.
 */
using System;
using Swift.Lib;
using UnityEngine;

/// <summary>
/// Keys for this node's actDic.
/// </summary>
public class LifeActType
{
    public const int ChangeLife = 1;
    public const int ChangeLife_Delay = 2;
}

public class CLifeNode : CNode
{
    HpCtrl hpCtrl;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        hpCtrl = pair.GetCtrlComponent<HpCtrl>("HpBar");
    }
    protected override void Start()
    {
        CAct act = null;
        act = new CAct(0);
        actDic.Add(LifeActType.ChangeLife, act);
        act = new CAct(0.3f);
        actDic.Add(LifeActType.ChangeLife_Delay, act);
    }
    public override void Init(params object[] args)
    {
        
    }
    public override void SetData(params object[] args)
    {
        int curHp = (int)args[0];
        int totalHp = (int)args[1];
        hpCtrl.SetData(curHp, totalHp);
    }
    public override void Clear()
    {
        base.Clear();
        // Resets the bar to a full 100 of 100.
        hpCtrl.SetData(100, 100);
    }

    /// <summary>
    /// The return value is HpCtrl.ChangeHp's result, available right away. onComplete is passed to
    /// a zero-length act, so it runs from a coroutine rather than inside this call.
    /// </summary>
    public bool ChangeLife(Action onComplete,int val)
    {
        DoAct(LifeActType.ChangeLife, onComplete);
        return hpCtrl.ChangeHp(val);
    }
    public void ChangeLifeDelay(Action<bool> onComplete, int val)
    {
        // isDie is decided from the HP before the delay. For example, CurHP 20 and val -25 gives
        // true, while the bar only changes 0.3 s later. The wrapping lambda is never null, so the
        // change runs even when onComplete is null.
        bool isDie = (hpCtrl.CurHP + val) <= 0;
        DoAct(LifeActType.ChangeLife_Delay, () =>
        {
            hpCtrl.ChangeHp(val);
            if (onComplete != null)
            {
                onComplete(isDie);
            }
            
        });
    }
}
