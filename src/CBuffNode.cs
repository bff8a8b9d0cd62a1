/*
 * Shows the buff icons of one camp and plays the buff actions that the battle dialog sends it.
 * Start registers one zero-length CAct per BuffActType in the inherited actDic. AddBuff,
 * RemoveBuff and ClearBuff each run DoAct with the caller's completion callback before they change
 * any icons. buffCtrls maps each buff id to its icon, so a repeated AddBuff updates the existing
 * icon. UpdateBuff passes each round change to every icon.
 */
using UnityEngine;
using System.Collections.Generic;
using Swift.Lib;
using System;

/// <summary>
/// Keys into actDic, one per buff action.
/// </summary>
public class BuffActType
{
    public const int AddBuff = 1;
    public const int RemoveBuff = 2;
    public const int ClearBuff = 3;
}

public class CBuffNode : CNode
{
    private GameObject buffItemOb;
    private Transform buffContent;

    private Dictionary<int, BuffCtrl> buffCtrls = new Dictionary<int, BuffCtrl>();

    void Awake()
    {
        UICtrlPair _ctrlPair = GetComponent<UICtrlPair>();
        buffItemOb = _ctrlPair.GetCtrl("BuffItem");
        buffContent = _ctrlPair.GetCtrlComponent<Transform>("BuffLst");
    }

    protected override void Start()
    {
        CAct _act = new CAct(0.0f);
        actDic.Add(BuffActType.AddBuff, _act);

        _act = new CAct(0.0f);
        actDic.Add(BuffActType.RemoveBuff, _act);

        _act = new CAct(0.0f);
        actDic.Add(BuffActType.ClearBuff, _act);
    }

    public override void Init(params object[] args)
    {

    }

    /// <summary>
    /// Rebuilds the icons from a list of buff records with "id", "mul" and "r", passing no
    /// callback.
    /// </summary>
    public override void SetData(params object[] args)
    {
        buffCtrls.Clear();
        GameObjectUtil.ClearChildren(buffContent);
        List<Dbase> dbLst = (List<Dbase>)args[0];
        for (int i = 0; i < dbLst.Count; i++)
        {
            Dbase item = dbLst[i];
            int id = item.QueryInt("id");
            int multiple = item.QueryInt("mul");
            int round = item.QueryInt("r");
            AddBuff(null, id, multiple, round);
        }
    }

    public override void Clear()
    {
        base.Clear();
        buffCtrls.Clear();
        GameObjectUtil.ClearChildren(buffContent);
    }

    public void AddBuff(Action onComplete, int id, int multiple, int round)
    {
        DoAct(BuffActType.AddBuff, onComplete);
        BuffCtrl _buffCtrl;
        // A buff id that already has an icon reuses it, so each id has at most one icon.
        if (!buffCtrls.TryGetValue(id, out _buffCtrl))
        {
            GameObject _buff = GameObjectUtil.CreateItem(buffItemOb, buffContent);
            _buffCtrl = _buff.GetComponent<BuffCtrl>();
            buffCtrls[id] = _buffCtrl;
        }
        _buffCtrl.SetData(id, multiple, round);
    }

    public void RemoveBuff(Action onComplete, int id)
    {
        // DoAct runs even when the id has no icon, so the caller's callback is still passed on.
        DoAct(BuffActType.RemoveBuff, onComplete);
        BuffCtrl _buffCtrl = null;
        if (buffCtrls.TryGetValue(id, out _buffCtrl))
        {
            buffCtrls.Remove(id);
            GameObject.Destroy(_buffCtrl.gameObject);
        }
    }

    public void ClearBuff(Action onComplete)
    {
        DoAct(BuffActType.ClearBuff, onComplete);
        buffCtrls.Clear();
        GameObjectUtil.ClearChildren(buffContent);
    }

    public void UpdateBuff()
    {
        // Called by BattleDlg at each round marker; each icon handles the change itself.
        foreach(var pair in buffCtrls)
        {
            pair.Value.OnSwitchRound();
        }
    }
}
