/*
 * Shows the player's bag as a grid of item controls with three filter toggles, and routes item
 * use, batch use, drop and equipment compose. LoadStuffList builds a control for every eligible
 * stuff item, in sort order and 30 per frame through a coroutine; RefreshStuffList then hides the
 * controls whose type is outside the current filter. Use and drop requests go to the server, and
 * their callbacks close or refresh the open item-info dialog. The callbacks then either rebuild
 * the whole list or update or remove the single control for the token. JumpMgr targets are mapped
 * onto the toggles, whose change handlers do the loading.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;


public class PackDlg : MonoBehaviour
{
    private Transform tfContainer;

    private Toggle tgItems;
    private Toggle tgEquip;
    private Toggle tgAll;

    private Button btnBack;
    private Button btnBatchCompose;
    private Text txtCapacity;

    /// <summary>
    /// Controls in creation order; RefreshCtrl and RemoveCtrl find entries by stuffToken.
    /// </summary>
    List<StuffItemCtrl> lstItems;
    /// <summary>
    /// Item types to show; a list containing 0 shows every type. It is kept so callbacks can
    /// rebuild with the same filter.
    /// </summary>
    List<int> CurFilter;

    void Awake()
    {
        UICtrlPair p = GetComponent<UICtrlPair>();

        tfContainer = p.GetCtrlComponent<Transform>("tfContainer");
        tgItems = p.GetCtrlComponent<Toggle>("tgItems");
        tgEquip = p.GetCtrlComponent<Toggle>("tgEquip");
        tgAll = p.GetCtrlComponent<Toggle>("tgAll");

        btnBack = p.GetCtrlComponent<Button>("btnBack");
        btnBatchCompose = p.GetCtrlComponent<Button>("btnBatchCompose");
        txtCapacity = p.GetCtrlComponent<Text>("txtCapacity");

        btnBack.onClick.AddListener(OnBtnBack);

        lstItems = new List<StuffItemCtrl>();

        tgAll.onValueChanged.AddListener(OnTgAllClick);
        tgItems.onValueChanged.AddListener(OnTgItemsClick);
        tgEquip.onValueChanged.AddListener(OnTgEquipClick);

        JumpRegister();
    }

    /// <summary>
    /// 打开道具界面
    /// </summary>
    public void SetData()
    {
        // Loads with the all filter before turning tgAll on. If tgAll was off, the toggle change
        // runs OnTgAllClick and the load restarts; LoadStuffList stops the first coroutine, so
        // only one load fills the grid.
        LoadStuffList(new List<int> { 0 });
        tgAll.isOn = true;
        LoadBagCapacity();
    }

    /// <summary>
    /// 跳转函数注册
    /// </summary>
    private void JumpRegister()
    {
        // A jump only switches a toggle; the toggle's onValueChanged handler then loads the
        // filtered list.
        JumpMgr.Instance.Register(DlgID.DlgAllpack, () => { tgAll.isOn = true; });
        JumpMgr.Instance.Register(DlgID.DlgItems, () => { tgItems.isOn = true; });
        JumpMgr.Instance.Register(DlgID.DlgEquip, () => { tgEquip.isOn = true; });
    }

    /// <summary>
    /// 加载道具数据
    /// </summary>
    private void LoadStuffList(List<int> typefilters)
    {
        CurFilter = typefilters;

        // Stopping the running loader first keeps a half-finished earlier load from adding
        // controls after the clear.
        StopAllCoroutines();
        lstItems.Clear();
        GameObjectUtil.ClearChildren(tfContainer);

        List<Stuff> lst = new List<Stuff>();
        // Every stuff item that is not used, has a nonzero count and is not an RTool gets a
        // control regardless of filter; the filter is applied afterwards by hiding controls.
        foreach(Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if(st.Used == false && st.Count != 0 && st.stInfo.type != ItemTypeDefine.RTool)
            {
                lst.Add(st);
            }
        }
        lst.Sort(Sort);

        StartCoroutine(LoadStuff(lst));
    }


    private void RefreshStuffList()
    {
        foreach (StuffItemCtrl item in lstItems)
        {
            Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(item.stuffToken);
            // With filter {100}, a control of type 100 stays visible and one of type 1 is hidden;
            // with {0}, every control is visible.
            item.gameObject.SetActive(CurFilter.Contains(0) || CurFilter.Contains(st.stInfo.type));
        }
    }


    /// <summary>
    /// 刷新空间容纳数量
    /// </summary>
    private void LoadBagCapacity()
    {
        int count = PlayerMgr.Instance.Player.StuffMgr.BagCount();
         // The count turns red once it reaches the capacity, including when it is exactly equal to
         // it.
         if (count < GlobalConst.BagCapacity)
        {
            txtCapacity.text = string.Format("{0}/{1}", count, GlobalConst.BagCapacity);
        }
        else
        {
            txtCapacity.text = string.Format("<color=red>{0}/{1}</color>", count, GlobalConst.BagCapacity);
        }
    }

    /// <summary>
    /// 道具列表异步加载协程
    /// </summary>
    private System.Collections.IEnumerator LoadStuff(List<Stuff> lst)
    {
        int index = 0;
        int maxIndex = 0;
        while (index < lst.Count)
        {
            // Items load in batches of up to 30: 75 items load as 0-29, 30-59 and 60-74 over three
            // frames.
            maxIndex = Math.Min(index + 30, lst.Count);

            for (int i = index; i < maxIndex; i++)
            {
                AddItem(lst[i]);
            }
            index = maxIndex;
            // Applied after each batch so newly added controls follow the current filter straight
            // away.
            RefreshStuffList();
            yield return new WaitForEndOfFrame();
        }
    }

    private int Sort(Stuff a, Stuff b)
    {
        // Sorts ascending by the config sort value and breaks ties by id.
        int ret = a.stInfo.sort.CompareTo(b.stInfo.sort);
        if (ret == 0)
        {
            ret = a.id.CompareTo(b.id);
        }
        return ret;
    }


    /// <summary>
    /// 增加一个道具Item 会走Loadt Resource的Dlg 异步
    /// </summary>
    private void AddItem(Stuff st)
    {
        StuffItemCtrl item = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfContainer).GetComponent<StuffItemCtrl>();
        // A loaded object without a StuffItemCtrl is not set up and is not tracked in lstItems.
        if (item != null)
        {
            item.SetData_Ins(st.Token, OnItemClick);
            Dbase db = new Dbase();
            db.Add("token", st.Token);
            // The initial red point comes from RedPointMgr, using the BAG id and this token.
            item.SetRedPoint(RedPointMgr.Instance.Perform((int)RedPointID.BAG, db));
            lstItems.Add(item);
        }
    }

    private void OnItemClick(StuffItemCtrl ctrl)
    {
        ItemInfo cfg = ConfigMgr.Instance.GetItemInfo(ctrl.stuffID);
        // Equipment opens the equipment dialog with compose support; every other type opens the
        // item dialog with use, batch-use and drop callbacks.
        if(cfg.type == ItemTypeDefine.Equip)
        {
            DlgEquipInfo eqip = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle).GetComponent<DlgEquipInfo>();
            if (eqip != null)
            {
                eqip.SetData(ctrl.stuffToken);
                eqip.OnComposeEvent = OnComposeItem;
            }
        }
        else
        {
            DlgItemInfo item = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle).GetComponent<DlgItemInfo>();
            if (item != null)
            {
                item.SetData_Use(ctrl.stuffID, ctrl.stuffToken, OnUseItem, OnBatchUseItem, OnDropItem);
            }
        }
    }


    /// <summary>
    /// 道具使用回调事件
    /// </summary>
    private void OnUseItem(int id, string itemtag)
    {
        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null)
        {
            return;
        }
        // Checked locally before sending, so an item that can't be used shows the shortage tip
        // without a request. OnBatchUseItem makes the same checks but sends the batch command.
        if (st.CanUse() == false)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("PACKDLG_147", "数量不足"));
            return;
        }
        Dbase req = new Dbase();
        req.Add("token", itemtag);
        GameSession.Instance.SendAsyn(MsgID.CMD_ITEM_USE, req, OnUse_Callback);
    }
    private void OnBatchUseItem(int id, string itemtag)
    {
        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null)
        {
            return;
        }
        if (st.CanUse() == false)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("PACKDLG_161", "数量不足"));
            return;
        }
        Dbase req = new Dbase();
        req.Add("token", itemtag);
        GameSession.Instance.SendAsyn(MsgID.CMD_ITEM_BATCHUSE, req, OnUse_Callback);
    }

    /// <summary>
    /// 道具使用回调
    /// </summary>

    private void OnUse_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            List<Dbase> lst = args.QueryDbaseList("result");
            DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>().SetData(lst);
            bool isreload = false;
            for (int i = 0; i < lst.Count; i++)
            {
                // Any reward entry of type 22 makes the callback rebuild the whole list instead of
                // updating one control.
                if (lst[i].QueryInt("type") == 22)
                {
                    isreload = true;
                    break;
                }
            }

            string token = args.QueryString("token");
            Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(token);
            GameObject _goItemInfo = DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo");
            // If the item dialog is missing or hidden, the callback stops here after showing the
            // bonus, so neither the controls nor the capacity are refreshed.
            if (_goItemInfo == null || _goItemInfo.activeSelf == false)
            {
                return;
            }
            // A null stuff means the used item is gone: the dialog closes and the list is either
            // rebuilt or loses that item's control.
            if (st == null)
            {
                _goItemInfo.SetActive(false);
                if (isreload)
                {
                    LoadStuffList(CurFilter);
                }
                else
                {
                    RemoveCtrl(token);
                }
            }
            else
            {
                // When fewer items remain than the config's once amount, the dialog closes. For
                // example, with once set to 10, 7 left closes it and 10 left refreshes it.
                if (st.Count < st.stInfo.once)
                {
                    _goItemInfo.SetActive(false);
                }
                else
                {
                    _goItemInfo.GetComponent<DlgItemInfo>().RefreshData_Ins(token);
                }
                if (isreload)
                {
                    LoadStuffList(CurFilter);
                }
                else
                {
                    RefreshCtrl(token);
                }
            }
            LoadBagCapacity();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
        }
    }

    private void RefreshCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                lstItems[i].RefreshData();
                Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(sttoken);
                // Here the red point is set from CanUse, unlike AddItem, which asks RedPointMgr.
                lstItems[i].SetRedPoint(st.CanUse());
                break;
            }
        }
    }

    private void RemoveCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                GameObject go = lstItems[i].gameObject;
                // Removed from the list before the destroy, so later lookups by token never reach
                // a destroyed control.
                lstItems.RemoveAt(i);
                Destroy(go);
                break;
            }
        }
    }

    private void OnDropItem(string itemtag)
    {
        Dbase req = new Dbase();
        req.Add("token", itemtag);
        GameSession.Instance.SendAsyn(MsgID.CMD_ITEM_DROP, req, OnDrop_Callback);
    }

    private void OnDrop_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            string token = args.QueryString("token");
            Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(token);
            GameObject _goItemInfo = DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo");
            if (_goItemInfo == null || _goItemInfo.activeSelf == false)
            {
                return;
            }
            // The dialog closes after any successful drop. The control is removed only when the
            // stuff no longer exists; otherwise it is left as it is.
            _goItemInfo.SetActive(false);
            if (st == null)
            {
                RemoveCtrl(token);
            }
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
        }
    }

    /// <summary>
    /// 查看道具Tag
    /// </summary>
    private void OnTgItemsClick(bool isOn)
    {
        // The off event is ignored, so only the newly selected toggle loads.
        if(isOn)
        {
            LoadStuffList(new List<int>{ 1, 2, 3 });
        }
    }


    /// <summary>
    /// 查看装备Tag
    /// </summary>
    private void OnTgEquipClick(bool isOn)
    {
        if (isOn)
        {
            LoadStuffList(new List<int> { 100 });
        }
    }

    private void OnTgAllClick(bool isOn)
    {
        if (isOn)
        {
            LoadStuffList(new List<int>{ 0 });
        }
    }

    #region 按钮事件
    /// <summary>
    /// 返回按钮--关闭当前界面
    /// </summary>
    private void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }
    #endregion

    private void OnComposeItem(int eid,string etoken)
    {
        ItemRankUpDlg itemRankUpDlg = DlgMgr.Instance.ShowDlg("ItemRankUpDlg", DlgGroup.Middle).GetComponent<ItemRankUpDlg>();
        if(itemRankUpDlg != null)
        {
            // SetData is passed in so the rank-up dialog can reload the whole pack and the
            // capacity text.
            itemRankUpDlg.SetData(etoken, SetData);
        }
    }
}
