/*
 * Shows a popup describing one item, in one of three modes. SetData_Buy, SetData_Use and
 * SetData_Info store the item id, the stack tag and the caller's callbacks. ShowInfo then fills
 * the icon, count, type, rank and description, and shows the buy, use and batch-use buttons only
 * for callbacks that are set. Use mode further ties the use buttons to the item's usable flag,
 * shows drop only for Drug or Spirit items with a drop callback, and may show the condition panel.
 * Button clicks pass id and tag back through the callbacks; clicking the backdrop or the close
 * button hides the popup.
 */
using Game.Config;
using DraroTia;
using ProjectS.Game;
using Swift;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DlgItemInfo : MonoBehaviour
{
    Button btnClose;
    StuffItemCtrl itemCtrl;
    Text txtNum;
    Text txtName;
    Text txtType;
    Text txtGuide;
    Button btnBuy;
    Button btnUse;
    Button btnBatchUse;
    Button btnGet;
    Text txtRank;
    Button btnDrop;
    ConditionPanelCtrl conditionPanel;

    /// <summary>
    /// id is the config item id. num is the count drawn on the icon and is nonzero only in buy
    /// mode. itag names the player's stack in StuffMgr.
    /// </summary>
    int id;
    int num;
    string itag;

    public Action<int, string> OnBuyEvent;              // 购买回调
    public Action<int, string> OnUseEvent;              // 使用回调
    public Action<int, string> OnBatchUseEvent;         // 批量使用回调
    public Action<string> OnDropEvent;//销毁（弹窗前先判断）

    private void Awake()
    {
        UICtrlPair uiPair = gameObject.GetComponent<UICtrlPair>();
        btnClose = uiPair.GetCtrlComponent<Button>("btnclose");
        itemCtrl = uiPair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtName = uiPair.GetCtrlComponent<Text>("txtname");
        txtNum = uiPair.GetCtrlComponent<Text>("txtnum");
        txtType = uiPair.GetCtrlComponent<Text>("txttype");
        txtRank = uiPair.GetCtrlComponent<Text>("txtrank");
        txtGuide = uiPair.GetCtrlComponent<Text>("txtguide");
        btnBuy = uiPair.GetCtrlComponent<Button>("btnbuy");
        btnUse = uiPair.GetCtrlComponent<Button>("btnuse");
        btnBatchUse = uiPair.GetCtrlComponent<Button>("btnbatchuse");
        btnGet = uiPair.GetCtrlComponent<Button>("btnget");
        conditionPanel = uiPair.GetCtrlComponent<ConditionPanelCtrl>("condition");

        btnClose.onClick.AddListener(OnBtnClose);
        btnBuy.onClick.AddListener(OnBtnBuy);
        btnUse.onClick.AddListener(OnBtnUse);
        btnBatchUse.onClick.AddListener(OnBtnBatchUse);
        btnGet.onClick.AddListener(OnBtnGet);
        
        // Clicking the backdrop hides the popup, just like the close button.
        EventTriggerListener.Get(uiPair.GetCtrl("bg")).onPointerClick.AddListener(delegate (PointerEventData d)
        {
            gameObject.SetActive(false);
        });

        btnDrop = uiPair.GetCtrlComponent<Button>("btndrop");
        btnDrop.onClick.AddListener(OnBtnDrop);
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Buy mode: count is drawn on the icon, and only OnBuyEvent is set, so the buy button is the
    /// only action shown; the get and drop buttons stay hidden.
    /// </summary>
    public void SetData_Buy(int itemid, string itemtag, int count, Action<int, string> OnBuy_Callback)
    {
        id = itemid;
        num = count;
        itag = itemtag;
        OnBuyEvent = OnBuy_Callback;
        OnUseEvent = null;
        OnBatchUseEvent = null;
        OnDropEvent = null;

        ShowInfo();
        ShowBtnGet(false);
        btnDrop.gameObject.SetActive(false);
    }

    //统一用『销毁』
    public void SetData_Use(int itemid, string itemtag, Action<int, string> OnUse_Callback, Action<int, string> OnBatchUse_Callback, Action<string> OnDrop_Callback)
    {
        // Use mode requires a stack tagged itemtag in StuffMgr. After ShowInfo sets buttons from
        // the callbacks, the use and batch-use buttons are reset from the item's usable flag.
        id = itemid;
        num = 0;
        itag = itemtag;
        OnBuyEvent = null;
        OnUseEvent = OnUse_Callback;
        OnBatchUseEvent = OnBatchUse_Callback;
        OnDropEvent = OnDrop_Callback;

        ShowInfo();
        ShowBtnGet(true);

        Stuff ins = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        bool canUse = ins.stInfo.usable == 1;
        btnUse.gameObject.SetActive(canUse);
        btnBatchUse.gameObject.SetActive(canUse);
        btnDrop.gameObject.SetActive((ins.stInfo.type == ItemTypeDefine.Drug || ins.stInfo.type == ItemTypeDefine.Spirit) && OnDropEvent != null);//临时解决方案

        // This must run after ShowInfo, because ShowInfo hides the condition panel.
        LoadConditionList();
    }

    /// <summary>
    /// Info mode clears the action callbacks, so at most the get button appears; drop is hidden.
    /// </summary>
    public void SetData_Info(int itemid, string itemtag = "")
    {
        id = itemid;
        num = 0;
        itag = itemtag;
        OnBuyEvent = null;
        OnUseEvent = null;
        OnBatchUseEvent = null;

        ShowInfo();
        ShowBtnGet(true);
        btnDrop.gameObject.SetActive(false);
    }

    //刷新组合拳，使用、批量、丢弃、、、
    public void RefreshData_Ins(string token)
    {
        // Refreshes only when the token names the stack this popup shows; updates for any other
        // stack are ignored.
        if (token != itag)
        {
            return;
        }

        ShowInfo();

        Stuff ins = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        bool canUse = ins.stInfo.usable == 1;
        btnUse.gameObject.SetActive(canUse);
        btnBatchUse.gameObject.SetActive(canUse);
    }

    void ShowInfo()
    {
        Game.Config.ItemInfo iteminfo = Game.Config.ConfigMgr.Instance.GetItemInfo(id);
        itemCtrl.SetData_Tmp(id, this.num);

        // Usable items show total against iteminfo.once, with the limit in red when short. For
        // example, total 3 with once 5 gives "3 / 5" with the 5 in red, while 5 or more prints
        // plain. Other items show only the total.
        int total = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(id, true);
        //注：道具可使用次数
        if (iteminfo.usable == 1)
        {
            if (total < iteminfo.once)
            {
                txtNum.text = string.Format("{0} / <color=red>{1}</color>", total, iteminfo.once);
            }
            else
            {
                txtNum.text = string.Format("{0} / {1}", total, iteminfo.once);//可使用次数
            }
        }
        else//（注：道具数量）
        {
            txtNum.text = total.ToString();
        }

        txtType.text = Game.Config.ItemTypeDefine.GetName(iteminfo.type);
        txtName.text = iteminfo.name;
        Game.Config.RankInfo rankInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(iteminfo.rank);
        // A rank with config shows its name in its color; otherwise the raw rank number is shown.
        if (rankInfo != null)
        {
            txtRank.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
        }
        else
        {
            txtRank.text = iteminfo.rank.ToString();
        }
        // Config text stores line breaks as a backslash followed by n; these are turned into real
        // newlines.
        txtGuide.text = iteminfo.desc.Replace("\\n", "\n");

        btnBuy.gameObject.SetActive(OnBuyEvent != null);
        btnUse.gameObject.SetActive(OnUseEvent != null);
        btnBatchUse.gameObject.SetActive(OnBatchUseEvent != null);

        conditionPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Even when asked to show, the get button stays hidden if the item config is missing or
    /// route_group is 0.
    /// </summary>
    void ShowBtnGet(bool show = true)
    {
        if (show)//如果要显示『获得』按钮，则先判断一下是否填写有路由组
        {
            Game.Config.ItemInfo iteminfo = Game.Config.ConfigMgr.Instance.GetItemInfo(id);
            if (iteminfo == null || iteminfo.route_group == 0)
            {
                show = false;//没有填写路由组，则不显示『获得』按钮
            }
        }
        btnGet.gameObject.SetActive(show);
    }

    /// <summary>
    /// Receives the out result of ConditionPanelCtrl.SetData_ItemInfo in LoadConditionList.
    /// </summary>
    private bool canUse = true;

    #region 按钮事件
    void OnBtnBuy()
    {
        if (OnBuyEvent != null)
        {
            OnBuyEvent(id, itag);
        }
    }

    void OnBtnUse()
    {
        if (OnUseEvent != null)
        {
            OnUseEvent(id, itag);
        }
    }
    void OnBtnBatchUse()
    {
        if (OnBatchUseEvent != null)
        {
            OnBatchUseEvent(id, itag);
        }
    }

    /// <summary>
    /// Opens the how-to-get dialog for this item id.
    /// </summary>
    void OnBtnGet()
    {
        HowToGetDlg dlg = DlgMgr.Instance.ShowDlg("HowToGetDlg", DlgGroup.Middle, null).GetComponent<HowToGetDlg>();
        if (dlg != null)
        {
            dlg.SetData(id);
        }
    }

    void OnBtnDrop()
    {
        // Looks up the stack again so the confirmation shows its current count. OnDropEvent runs
        // with the tag only when the player confirms.
        Stuff ins = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        if (ins == null)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGITEMINFO_203", "找不到物品！"));
            return;
        }
        ItemInfo stInfo = ins.stInfo;
        RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(stInfo.rank);
        string strTip = string.Format(LanguageMgr.Instance.GetText("DLGITEMINFO_208", "是否销毁<color=#{0}>{1}</color> X {2}？\n\n（行囊无容量限制并且销毁道具无任何收益）"), rankInfo.color, stInfo.name, ins.Count);
        SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("DLGITEMINFO_209", "提示"), strTip, delegate ()
        {
            if (OnDropEvent != null)
            {
                OnDropEvent(itag);
            }
        });
    }
    #endregion

    /// <summary>
    /// Condition 0 hides the panel. Any other value shows it and lets the panel fill itself from
    /// that condition id.
    /// </summary>
    void LoadConditionList()
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
        if (info == null) return;

        int condition = info.condition;
        if (condition == 0)
        {
            conditionPanel.gameObject.SetActive(false);
            return;
        }
        else
        {
            conditionPanel.gameObject.SetActive(true);
            conditionPanel.SetData_ItemInfo(info.condition, out canUse);
        }
    }

    void OnBtnClose()
    {
        gameObject.SetActive(false);
    }
}
