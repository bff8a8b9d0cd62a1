/*
 * Dialog that lets the player spend an owned restorative item against Fatigue. SetData must be
 * called each time the dialog opens. It picks the first owned item from DicDrug and works out how
 * many uses fit the current Fatigue. It then draws the icon, the counter, the button label and the
 * Fatigue bar. The plus and minus buttons move selectCnt within that limit, and the use button
 * either sends a USE_ITEM request for selectCnt units or, when nothing fits, opens the how-to-get
 * dialog. A successful reply hides the dialog and then runs the callback given to SetData.
 */
using Game.Config;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Misc;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DlgPlanUseDrug : MonoBehaviour
{
    private Image imgIcon;
    private Image imgFrame;

    private Text txtCount;
    private Button btnUse;
    private Button btnClose;
    private Image imgBg;

    private Button btnMinus;
    private Button btnPlus;

    private Slider sdFatigue;


    /// <summary>
    /// Maps each candidate item id to the amount one use counts for; SetData walks it to find an
    /// owned item, and CalcFitCount divides current Fatigue by that value.
    /// </summary>
    Dictionary<int, int> DicDrug;

    int itemid;
    Action AfterDrugEvent;

    /// <summary>
    /// fitCnt is the most units usable right now; selectCnt is the player's choice, held between 1
    /// and fitCnt by the buttons, or 0 when fitCnt is 0.
    /// </summary>
    int fitCnt;
    int selectCnt;
    void Awake()
    {
        var comp = gameObject.GetComponent<UICtrlPair>();

        imgIcon = comp.GetCtrlComponent<Image>("imgIcon");
        imgFrame = comp.GetCtrlComponent<Image>("imgFrame");
        txtCount = comp.GetCtrlComponent<Text>("txtCount");
        btnUse = comp.GetCtrlComponent<Button>("btnUse");
        btnClose = comp.GetCtrlComponent<Button>("btnClose");
        btnUse.onClick.AddListener(DoUse);
        btnClose.onClick.AddListener(OnBtnClose);
        EventTriggerListener.Get(imgFrame.gameObject).onPointerClick.AddListener(OnItemClick);

        imgBg = comp.GetCtrlComponent<Image>("imgBg");

        sdFatigue = comp.GetCtrlComponent<Slider>("sdFatigue");
        btnMinus = comp.GetCtrlComponent<Button>("btnMinus");
        btnPlus = comp.GetCtrlComponent<Button>("btnPlus");
        btnMinus.onClick.AddListener(OnBtnMinus);
        btnPlus.onClick.AddListener(OnBtnPlus);


        DicDrug = new Dictionary<int, int>();
        DicDrug.Add(GlobalConst.Soup_1, GlobalConst.Soup_1_Val);
        DicDrug.Add(GlobalConst.Soup_2, GlobalConst.Soup_2_Val);
        DicDrug.Add(GlobalConst.Soup_3, GlobalConst.Soup_3_Val);
        DicDrug.Add(GlobalConst.Soup_4, GlobalConst.Soup_4_Val);        //体力卷
        DicDrug.Add(GlobalConst.Soup_5, GlobalConst.Soup_5_Val);
    }

    void Start()
    {

    }

    void Update()
    {

    }


    /// <summary>
    /// 使用体力回复丹药界面赋值事件
    /// </summary>
    public void SetData(Action callback)
    {
        // Kept until a successful use reply arrives, then invoked after the dialog has hidden
        // itself.
        AfterDrugEvent = callback;
        int Cnt = 0;
        fitCnt = 0;

        // Fallback id shown when the player owns none of the listed items; fitCnt then stays 0, so
        // the counter turns red and the button offers the how-to-get path for this id.
        itemid = 3034;
        int curFat = PlayerMgr.Instance.Player.Profile.Fatigue;
        // Stops at the first entry in enumeration order with a positive count, so only one item
        // kind is offered at a time.
        foreach (var v in DicDrug)
        {
            Cnt = bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, v.Key, false);
            if (Cnt > 0)
            {
                itemid = v.Key;
                fitCnt = CalcFitCount(itemid, v.Value, Cnt, curFat);
                break;
            }
        }


        // Preselects the maximum, so a single click on use spends everything that fits.
        selectCnt = fitCnt;
        SetCountText();
        SetBtnUse();

        ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemid);
        imgIcon.sprite = IconMgr.GetItem(info.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(info.rank.ToString());

        SetFatigue();
    }

    private void SetCountText()
    {
        if (fitCnt > 0)
        {
            txtCount.text = $"{selectCnt} / {fitCnt}";
        }
        else
        {
            // Red text marks that nothing can be used.
            txtCount.text = $"<color=red>{selectCnt} / {fitCnt}</color>";
        }
    }

    private void SetBtnUseActive(bool enable)
    {
        btnUse.interactable = enable;
        Text stateTxt = btnUse.transform.Find("Txt").GetComponent<Text>();
        if (enable)
        {
            stateTxt.color = new Color(1f, 0.96862745f, 0.4509804f, 1f);
        }
        else
        {
            stateTxt.color = Color.white;
        }
    }

    private void SetBtnUse()
    {
        if (fitCnt == 0)
        {
            btnUse.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("PlanUseDrugDlg_6", "获 取");
        }
        else
        {
            btnUse.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("PlanUseDrugDlg_5");
        }
    }

    private void DoUse()
    {
        if (fitCnt == 0)    //打开如何获得界面
        {
            HowToGetDlg dlg = DlgMgr.Instance.ShowDlg("HowToGetDlg", DlgGroup.Middle).GetComponent<HowToGetDlg>();
            if (dlg != null)
            {
                dlg.SetData(itemid);
            }
        }
        else
        {
            // The request carries the chosen id and count; the dialog stays open until
            // OnUsedCallBack handles the reply.
            Dbase data = new Dbase();
            data.Add("id", itemid);
            data.Add("num", selectCnt);
            GameSession.Instance.SendAsyn((int)RpcOperCode.USE_ITEM, data, OnUsedCallBack);
        }

    }
    private void OnUsedCallBack(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            var itemLst = args.QueryDbaseList("result");
            SingleInstance<MsgBoxMgr>.Instance.ShowRewardMessage(itemLst);
            // Hides first and then invokes the callback; on failure only a tip is shown and the
            // dialog stays open with its old counts.
            gameObject.SetActive(false);
            AfterDrugEvent?.Invoke();
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
        }
    }

    private void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    private void OnItemClick(PointerEventData data)
    {
        DlgItemInfo dii = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle).GetComponent<DlgItemInfo>();
        if (dii != null)
        {
            dii.SetData_Info(itemid, string.Empty);
        }
    }

    private void SetFatigue()
    {
        var player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        int maxFatigue = pinfo.fatigue_limit + player.Profile.FatigueLimitAdd;
        // The 1f factor forces float division: Fatigue 80 with maxFatigue 100 gives 0.8 rather
        // than integer 0.
        sdFatigue.value = player.Profile.Fatigue * 1f / maxFatigue;
        // At or above the cap the fill turns red; below it the fill is white.
        if (player.Profile.Fatigue >= maxFatigue)
        {
            sdFatigue.fillRect.GetComponent<Image>().color = Color.red;
        }
        else
        {
            sdFatigue.fillRect.GetComponent<Image>().color = Color.white;
        }
        sdFatigue.transform.Find("progressTxt").GetComponent<Text>().text = $"{player.Profile.Fatigue} / {maxFatigue}";
    }

    private int CalcFitCount(int itemid, int single, int total, int curFat)
    {
        if (total == 0 || !DicDrug.ContainsKey(itemid))
        {
            return 0;
        }
        // Uses are capped both by the whole multiples of single inside curFat and by the owned
        // total: curFat 250, single 100, total 5 gives floor(2.5) = 2, then min(2, 5) = 2.
        return Math.Min((int)(Math.Floor(curFat * 1f / single)), total);
    }

    private void OnBtnPlus()
    {
        // The upper bound is fitCnt; when fitCnt is 0 neither button changes anything.
        if (selectCnt < fitCnt)
        {
            selectCnt += 1;
            SetCountText();
        }
    }
    private void OnBtnMinus()
    {
        // The lower bound is 1, so a positive selection never drops to zero.
        if (selectCnt > 1)
        {
            selectCnt -= 1;
            SetCountText();
        }
    }
}
