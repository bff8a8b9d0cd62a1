/*
 * Shows the hero's eight equipment slots and handles equipping, removing and merging. Awake maps
 * slot numbers 1 to 8 to their transforms in dic and to unlock ids in dicFunc, and SetFuncActive
 * locks every slot and registers callbacks that reveal each slot's button when it unlocks. SetData
 * stores the hero and an owner callback, then ShowInfo draws each slot as an icon or empty.
 * Clicking a slot opens the equipment detail dialog when the slot is filled and the selection
 * dialog when it is empty. Equip and take-off requests go to the server, and on success the owner
 * callback lets the parent redraw.
 */
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DlgHeroInfo_Equip : MonoBehaviour
{
    private Transform tsE1;
    private Transform tsE2;
    private Transform tsE3;
    private Transform tsE4;
    private Transform tsE5;
    private Transform tsE6;
    private Transform tsE7;
    private Transform tsE8;
    /// <summary>
    /// Key is the slot index 1 to 8; the same number, as a string, is the key of the slot's token
    /// in hero.Equip.
    /// </summary>
    private Dictionary<int,Transform> dic;
    private Dictionary<int, int> dicFunc;
    /// <summary>
    /// Owner callback run after a successful equip or take-off; this component does not redraw its
    /// own slots then.
    /// </summary>
    private Action OnSetEquipEvent;
    
    /// <summary>
    /// Null until SetData runs, so the click handlers and HasEquip need SetData to have been called
    /// first.
    /// </summary>
    private Hero hero;
    void Awake()
    {
        UICtrlPair uictrl = GetComponent<UICtrlPair>();
        tsE1 = uictrl.GetCtrlComponent<Transform>("e1");
        tsE1.Find("btn").GetComponent<Button>().onClick.AddListener(OnE1Click);
        tsE2 = uictrl.GetCtrlComponent<Transform>("e2");
        tsE2.Find("btn").GetComponent<Button>().onClick.AddListener(OnE2Click);
        tsE3 = uictrl.GetCtrlComponent<Transform>("e3");
        tsE3.Find("btn").GetComponent<Button>().onClick.AddListener(OnE3Click);
        tsE4 = uictrl.GetCtrlComponent<Transform>("e4");
        tsE4.Find("btn").GetComponent<Button>().onClick.AddListener(OnE4Click);
        tsE5 = uictrl.GetCtrlComponent<Transform>("e5");
        tsE5.Find("btn").GetComponent<Button>().onClick.AddListener(OnE5Click);
        tsE6 = uictrl.GetCtrlComponent<Transform>("e6");
        tsE6.Find("btn").GetComponent<Button>().onClick.AddListener(OnE6Click);
        tsE7 = uictrl.GetCtrlComponent<Transform>("e7");
        tsE7.Find("btn").GetComponent<Button>().onClick.AddListener(OnE7Click);
        tsE8 = uictrl.GetCtrlComponent<Transform>("e8");
        tsE8.Find("btn").GetComponent<Button>().onClick.AddListener(OnE8Click);

        dic = new Dictionary<int, Transform>();
        dicFunc = new Dictionary<int, int>();  //第二个int是解锁功能id
        dic.Add(1, tsE1);
        dic.Add(2, tsE2);
        dic.Add(3, tsE3);
        dic.Add(4, tsE4);
        dic.Add(5, tsE5);
        dic.Add(6, tsE6);
        dic.Add(7, tsE7);
        dic.Add(8, tsE8);
        dicFunc.Add(1, 1003);
        dicFunc.Add(2, 1004);
        dicFunc.Add(3, 1009);
        dicFunc.Add(4, 1005);
        dicFunc.Add(5, 1010);
        dicFunc.Add(6, 1006);
        dicFunc.Add(7, 1007);
        dicFunc.Add(8, 1008);
        SetFuncActive();
    }

    private void SetFuncActive()
    {
        // Every slot starts with its lock shown and its button hidden, until its unlock callback
        // runs.
        foreach (Transform t in dic.Values)
        {
            t.Find("lock").gameObject.SetActive(true);
            t.Find("btn").gameObject.SetActive(false);
        }
        foreach(KeyValuePair<int,int> k in dicFunc)
        {
            // Each iteration's lambdas capture their own k, so each lock shows the description for
            // its own slot's unlock id.
            EventTriggerListener.Get(dic[k.Key].Find("lock").gameObject).onPointerDown.AddListener(d =>
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(ConfigHelper.GetSystemUnlockDesc(k.Value));
            });
            SystemUnlockMgr.Instance.RegisterFunc(k.Value, () =>
            {
                Transform ts = dic[k.Key];
                ts.Find("lock").gameObject.SetActive(false);
                ts.Find("btn").gameObject.SetActive(true);
            });
        }
    }

    void Start()
    {

    }

    void Update()
    {
    }

    public void SetData(Hero h,Action SetEquipEvent)
    {
        hero = h;
        OnSetEquipEvent = SetEquipEvent;
        ShowInfo();
    }

    /// <summary>
    /// Checks by equipment token rather than by slot index; DlgHeroInfo uses it to decide whether a
    /// synced item belongs to this hero.
    /// </summary>
    public bool HasEquip(string etoken)
    {
        return hero.HasEquip(etoken);
    }

    private void ShowInfo()
    {
        foreach (var pair in dic)
        {
            if (hero.HasEquip(pair.Key))
            {
                // The slot's equipment token is stored in hero.Equip under the slot number
                // converted to a string.
                string equip_token = hero.Equip.QueryString(pair.Key.ToString());
                SetEquipIcon(pair.Value, equip_token);
            }
            else
            {
                SetEmpty(pair.Value,pair.Key);
            }
        }
    }

    private void SetEquipIcon(Transform ts, string token)
    {
        StuffItemCtrl s = ts.Find("equip").GetComponent<StuffItemCtrl>();
        // The slot's red point is optional (null-conditional) and is hidden once the slot is
        // filled.
        ts.Find("btn/redpoint")?.gameObject.SetActive(false);
        s.gameObject.SetActive(true);
        s.SetData_Ins(token, null);
        // The icon is made to ignore raycasts, so the slot's click goes to the button.
        s.SetRaycastTarget(false);
    }

    private void SetEmpty(Transform ts,int equipindex)
    {
        ts.Find("equip").gameObject.SetActive(false);
    }

    void OnE1Click()
    {
        // Only slot 1 runs this first-time step, marking unlock 1003 as known and showing its
        // function arrow once.
        if (!SystemUnlockMgr.Instance.CheckKnown(1003))
        {
            SystemUnlockMgr.Instance.SetKnown(1003);
            SystemUnlockMgr.Instance.ShowFuncArrow(1003);
        }
        int index = 1;    //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE2Click()
    {
        int index = 2;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE3Click()
    {
        int index = 3;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE4Click()
    {
        int index = 4;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE5Click()
    {
        int index = 5;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE6Click()
    {
        int index = 6;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE7Click()
    {
        int index = 7;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }
    }

    void OnE8Click()
    {
        int index = 8;   //装备对应的索引
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            SelectEquip(index);
        }

    }

    /// <summary> 装备详情 </summary>
    private void ShowEquipInfo(int index, bool hasfunc)
    {
        // The dialog is filled only if it has the DlgEquipInfo component; otherwise the click does
        // nothing further.
        DlgEquipInfo equipinfo = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo").GetComponent<DlgEquipInfo>();
        if (equipinfo != null)
        {
            string equip_token = hero.Equip.QueryString(index.ToString());
            equipinfo.SetData(equip_token, index,true, hasfunc, true);
            // Take-off and replace are wired only when hasfunc is true, while merging is always
            // offered; every caller here passes true.
            if (hasfunc)
            {
                equipinfo.OnTakeOffEvent = TakeOff;
                equipinfo.OnReplaceEvent = SelectEquip;
            }
            equipinfo.OnComposeEvent = Compose;
        }
    }

    /// <summary> 融合 </summary>
    private void Compose(int eid, string etoken)
    {
        ItemRankUpDlg dlg = DlgMgr.Instance.ShowDlg("ItemRankUpDlg").GetComponent<ItemRankUpDlg>();
        if (dlg != null)
        {
            // The merge dialog gets only the equipment token; the eid argument is not used.
            dlg.SetData(etoken,null);
        }
    }

    // 卸下装备
    private void TakeOff(int index)
    {
        Dbase args = new Dbase();
        // This message uses the key "token" for the hero, while the equip request uses "htoken".
        args.Add("token", hero.Token);
        args.Add("index", index);
        GameSession.Instance.SendAsyn(MsgID.CMD_HERO_TAKEOFFEQUIP, args, new RpcRequestCallback(TakeOff_Callback));
    }

    private void TakeOff_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            if (OnSetEquipEvent != null)
                OnSetEquipEvent();
        }
        else
        {
            // A failure opens an OK message with the server's description, and the owner callback
            // does not run.
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage("", RpcResponseUtil.Desc(args));
        }
    }

    /// <summary> 选择装备 </summary>
    private void SelectEquip(int index)
    {
        DlgSelectEquip dlg = DlgMgr.Instance.ShowDlg("Hero/DlgSelectEquip").GetComponent<DlgSelectEquip>();
        if(dlg != null)
        {
            // The slot's current token is passed along with the index, and the dialog calls
            // SetEquip back with the chosen token.
            string oldetoken = hero.Equip.QueryString(index.ToString());
            dlg.SetData(oldetoken,index, SetEquip);
        }
    }

    private void SetEquip(int index,string etoken)
    {
        Dbase args = new Dbase();
        args.Add("htoken",hero.Token);
        args.Add("index",index);
        args.Add("etoken",etoken);
        GameSession.Instance.SendAsyn(MsgID.CMD_HERO_SETEQUIP, args, new RpcRequestCallback(SetEquip_Callback));
    }

    private void SetEquip_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            if (OnSetEquipEvent != null)
                OnSetEquipEvent();
            // The equip guide (page 8) is shown once, after the first successful equip, and
            // "SetEquip" is then marked as known so it does not appear again.
            if (!RedPointHelper.Instance.CheckKnown("SetEquip"))
            {
                DlgMgr.Instance.ShowDlg("GuideDlg").GetComponent<GuideDlg>().SetData(8);
                RedPointHelper.Instance.SetKnown("SetEquip");
                return;
            }
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage("", RpcResponseUtil.Desc(args));
        }
    }

}
