/*
 * Drives a three-tab shop dialog. A tab toggle sets the shared type field and calls Refresh, which
 * redraws the currency texts, switches the tab-specific buttons and tips, restarts the countdowns
 * and reloads that type's goods list in batches. Refresh requests send the current type to the
 * server and run Refresh again on success. Profile change listeners are added and removed as the
 * main shop state is selected or deselected. SetData and Close pair up the daily-refresh
 * subscription, so each SetData needs a matching Close.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopDlg : MonoBehaviour
{
    private Text gemTxt;
    private Text moneyTxt;
    private Text disbandTxt;
    private Text tipTxt;
    private Text txtRefreshTime;
    private Button btnMoneyRefresh;
    private Button btnBack;
    private Button btnGemRefresh;

    private GameObject itemPrefab;
    private GameObject goRefreshCount;
    private Transform itemContent;

    /// <summary>
    /// cdCtrl1 counts down in txtRefreshTime and cdCtrl2 on the money refresh button's label; both
    /// are added in Awake and stopped at the start of every BeginCDCtrl.
    /// </summary>
    CountDownCtrl cdCtrl1;
    CountDownCtrl cdCtrl2;
    Text txtRefreshTimes;
    /// <summary>
    /// Current tab, 0, 1 or 2, matching Tg0, Tg1 and Tg2; it starts at 1, and Refresh, both refresh
    /// buttons and the change handlers all branch on it.
    /// </summary>
    private int type = 1;

    private Toggle Tg0;
    private Toggle Tg1;
    private Toggle Tg2;

    /// <summary>
    /// Item controls of the currently loaded list, kept in step with itemContent's children so
    /// RefreshPrice can reach every row.
    /// </summary>
    List<NewShopItemCtrl> lstItemCtrls;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();

        gemTxt = uiCtrlPair.GetCtrlComponent<Text>("Gem");
        moneyTxt = uiCtrlPair.GetCtrlComponent<Text>("Money");
        disbandTxt = uiCtrlPair.GetCtrlComponent<Text>("Disband");

        tipTxt = uiCtrlPair.GetCtrlComponent<Text>("TipTxt");
        txtRefreshTime = uiCtrlPair.GetCtrlComponent<Text>("RefreshTime");
        txtRefreshTimes = uiCtrlPair.GetCtrlComponent<Text>("txtRefreshTimes");
        itemContent = uiCtrlPair.GetCtrlComponent<Transform>("Content");
        Tg0 = uiCtrlPair.GetCtrlComponent<Toggle>("Tg0");
        Tg1 = uiCtrlPair.GetCtrlComponent<Toggle>("Tg1");
        Tg2 = uiCtrlPair.GetCtrlComponent<Toggle>("Tg2");

        itemPrefab = uiCtrlPair.GetCtrl("Item");
        goRefreshCount = uiCtrlPair.GetCtrl("goRefreshCount");

        btnMoneyRefresh = uiCtrlPair.GetCtrlComponent<Button>("RefreshBtn");
        btnGemRefresh = uiCtrlPair.GetCtrlComponent<Button>("btnGemRefresh");

        // Two separate countdown components are added so the text countdown and the button
        // countdown can run and stop independently.
        cdCtrl1 = gameObject.AddComponent<CountDownCtrl>();
        cdCtrl2 = gameObject.AddComponent<CountDownCtrl>();

        btnMoneyRefresh.onClick.AddListener(OnBtnMoneyRefresh);
        btnGemRefresh.onClick.AddListener(OnBtnGemRefresh);

        // Clicking the panel that holds each currency text shows a tip with that configured loot
        // type's name and description, anchored at the text; nothing opens when the config entry
        // is missing.
        EventTriggerListener.Get(gemTxt.transform.parent.gameObject).onPointerClick.AddListener(d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(1);
            if (info == null) return;
            GameObject obj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = obj.GetComponent<TipDlg>();
            tip.SetData(info.name, LanguageMgr.Instance.GetText("SHOPDLG_57", "描述：") + info.desc, gemTxt.transform);
        });
        EventTriggerListener.Get(moneyTxt.transform.parent.gameObject).onPointerClick.AddListener(d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(3);
            if (info == null) return;
            GameObject obj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = obj.GetComponent<TipDlg>();
            tip.SetData(info.name, LanguageMgr.Instance.GetText("SHOPDLG_66", "描述：") + info.desc, moneyTxt.transform);
        });
        EventTriggerListener.Get(disbandTxt.transform.parent.gameObject).onPointerClick.AddListener(d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(8);
            if (info == null) return;
            GameObject obj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = obj.GetComponent<TipDlg>();
            tip.SetData(info.name, LanguageMgr.Instance.GetText("SHOPDLG_75", "描述：") + info.desc, disbandTxt.transform);
        });
        // Each tab acts only on isOn true, so the event raised for the toggle being switched off
        // does not cause a second refresh with the wrong type.
        uiCtrlPair.GetCtrlComponent<Toggle>("Tg0").onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                this.type = 0;
                this.Refresh();
            }
        });
        uiCtrlPair.GetCtrlComponent<Toggle>("Tg1").onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                this.type = 1;
                this.Refresh();
            }
        });
        uiCtrlPair.GetCtrlComponent<Toggle>("Tg2").onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                this.type = 2;
                this.Refresh();
            }
        });

        lstItemCtrls = new List<NewShopItemCtrl>();

        // Jump ids, the red point and the dialog-state listener are hooked once per instance here;
        // OnDestroy removes the state listener again.
        JumpRegister();
        RedPointMgr.Instance.Register("ShopDlg", this.transform);
        DlgStateMgr.Instance.AddListener(DlgStateMgr.enumWinType.Select, MainDlgState.shop, OnShopSelected);
    }

    void OnDestroy()
    {
        // Mirrors the removals in OnShopSelected so a destroyed dialog is not called back.
        PlayerMgr.Instance.Player.Profile.RemoveListener("money", OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("gem", OnGemChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("dCoin", OnDisbandChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("33", OnRefreshTimesChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("lmsrft", OnLastRefreshTimeChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("lmrt", OnLastRefreshTimeChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("lmonrt", OnLastRefreshTimeChanged);
        DlgStateMgr.Instance.RemoveListener(DlgStateMgr.enumWinType.Select, MainDlgState.shop, OnShopSelected);
    }

    /// <summary>
    /// Draws the current tab and subscribes Refresh to the daily reset; each call adds another
    /// subscription, so every call must be matched by one Close.
    /// </summary>
    public void SetData()
    {
        Refresh();
        DailyRefreshMgr.Instance.onDailyRefresh += Refresh;
    }

    public void Close()
    {
        DailyRefreshMgr.Instance.onDailyRefresh -= Refresh;
    }

    /// <summary>
    /// Redraws in a fixed order: texts, tab widgets, countdowns, then the goods list; a type
    /// outside 0 to 2 leaves the tab widgets untouched but still reloads countdowns and list.
    /// </summary>
    void Refresh()
    {
        PlayerData data = PlayerMgr.Instance.Player;
        gemTxt.text = data.Profile.Gem.ToString();
        moneyTxt.text = data.Profile.Money.ToString();
        disbandTxt.text = data.Profile.DisbandCoin.ToString();
        switch (this.type)
        {
            case 1:
                ShowMoneyShop();
                break;
            case 2:
                ShowDisbandShop();
                break;
            case 0:
                ShowGemShop();
                break;
        }
        BeginCDCtrl();
        LoadShopList();
        //设置升便按钮的红点
        RedPointMgr.Instance.Perform("ShopDlg", null);
        //小红点
        RedPointMgr.Instance.Perform(2, null);
    }

    //只有银币商店显示次数
    void ShowMoneyShop()
    {
        // Only the money tab shows the money refresh button and the refresh-count group; the gem
        // refresh button is set inactive by all three tabs.
        btnMoneyRefresh.gameObject.SetActive(true);
        btnGemRefresh.gameObject.SetActive(false);
        goRefreshCount.SetActive(true);
        // ShowRefreshTimes sets txtRefreshTime's visibility first, and BeginCDCtrl, which runs
        // later in Refresh, may set it again.
        ShowRefreshTimes();
        ShowNeiliTip();
    }
    void ShowDisbandShop()
    {
        btnMoneyRefresh.gameObject.SetActive(false);
        btnGemRefresh.gameObject.SetActive(false);
        txtRefreshTime.gameObject.SetActive(true);
        goRefreshCount.SetActive(false);
        if (tipTxt != null)
        {
            tipTxt.text = LanguageMgr.Instance.GetText("SHOPDLG_198", "");
        }
    }
    void ShowGemShop()
    {
        btnMoneyRefresh.gameObject.SetActive(false);
        btnGemRefresh.gameObject.SetActive(false);
        txtRefreshTime.gameObject.SetActive(true);
        goRefreshCount.SetActive(false);
        ShowNeiliTip();
    }

    void OnBtnMoneyRefresh()
    {
        // Works only on tab 1, because RequestRefresh sends whatever type is current.
        if (this.type != 1) return;
        PlayerData player = PlayerMgr.Instance.Player;
        int price = bnCommonHelper.CalcShopRefreshPrice(player);
        // A price of zero or less requests straight away; otherwise RequestRefresh runs only when
        // the player confirms.
        if (price > 0)
        {
            MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("SHOPDLG_117", "提示"), string.Format(LanguageMgr.Instance.GetText("SHOPDLG_224", "是否花费{0}银币进货？"), price), RequestRefresh);
        }
        else
        {
            RequestRefresh();
        }
    }

    void OnBtnGemRefresh()
    {
        if (this.type != 0) return;

        PlayerData player = PlayerMgr.Instance.Player;
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(3204);
        if (info == null)
        {
            Debug.Log("道具信息错误");
            return;
        }
        // Held copies of item 3204 are checked first; with any in stock the prompt offers to
        // consume one and shows the remaining count.
        int cnt = player.StuffMgr.GetStuffTotalCount(3204, true);

        if (cnt > 0)
        {
            MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("SHOPDLG_117", "提示"), string.Format(LanguageMgr.Instance.GetText("SHOPDLG_189", "是否消耗1个{0}进货？\n（当前剩余{0}<color=#00ffff>{1}</color>个）"), info.name, cnt), RequestRefresh);
        }
        else
        {
            // Without the item, up to 10 paid refreshes a day are offered; the prompt shows the
            // next attempt number, e.g. 3 done today gives 4/10, plus the price from
            // CalcGemShopRefreshPrice.
            if (player.StatisticProfile.GemShopRefreshTimes_Daily < 10)
            {
                int times = player.StatisticProfile.GemShopRefreshTimes_Daily;
                int price = bnCommonHelper.CalcGemShopRefreshPrice(player);
                MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("SHOPDLG_117", "提示"), string.Format(LanguageMgr.Instance.GetText("SHOPDLG_197", "是否立刻进货？今日第{0}/10次进货\n消耗{1}金币"), times + 1, price), RequestRefresh);
                return;
            }
            // Once the daily limit is reached, the next morning refresh is derived from
            // LastMorningRefreshTime: before 08:00 it is 08:00 that day, otherwise 08:00 after
            // NormalShopTime days, e.g. 10:30 with an interval of 1 gives 08:00 the next day.
            System.DateTime time = TimeUtil.GetDateTime(player.Profile.LastMorningRefreshTime);
            System.DateTime refreshTime;

            if (time.Hour < 8)
            {
               refreshTime = time.Date.AddHours(8);
            }
            else
            {
                refreshTime = time.Date.AddDays(GlobalConst.NormalShopTime).AddHours(8);
            }
           
            long time1 = TimeUtil.GetTime(refreshTime);
            long time2 = TimeUtil.GetTime(System.DateTime.Now);
            // t is the difference of the two GetTime values and is divided by 1000 before
            // formatting the hours-and-minutes wait.
            long t = time1 - time2;
            MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("SHOPDLG_210", "{0}数量不足\n{1}后可消耗金币进货"), info.name, DlgHelper.GetTimeDescHM_CN(t / 1000)));
        }
    }

    //加载列表
    void LoadShopList()
    {
        // Any batch load still running is stopped before the children are cleared, so an older
        // coroutine cannot append goods from a previous tab to the new list.
        Container list = PlayerMgr.Instance.Player.GetShop(this.type);
        StopAllCoroutines();
        GameObjectUtil.ClearChildren(itemContent);
        lstItemCtrls.Clear();

        List<DraroTia.ShopData> lst = new List<DraroTia.ShopData>();
        // Every entity in the shop container is cast to ShopData; any other entity type would
        // throw InvalidCastException here.
        foreach (Entity st in list.Values)
        {
            DraroTia.ShopData temp = (DraroTia.ShopData)st;
            lst.Add(temp);
        }
        lst.Sort(Sort);
        StartCoroutine(LoadShop(lst));
    }

    /// <summary>
    /// Goods whose item maps to a skill the player already has sort after the others; ties fall
    /// back to ascending goods id.
    /// </summary>
    int Sort(DraroTia.ShopData a, DraroTia.ShopData b)
    {
        // result ends at 1, -1 or 0: A owned and B not gives 1, so A sorts after B; both or
        // neither owned cancel to 0 and the goods ids decide, e.g. 105 and 102 gives 3.
        int result = 0;
        Skill stA = bnCommonHelper.GetSkillByItemId(PlayerMgr.Instance.Player, a.Item.QueryInt("para"));
        if (stA != null)
        {
            result += 1;
        }
        Skill stB = bnCommonHelper.GetSkillByItemId(PlayerMgr.Instance.Player, b.Item.QueryInt("para"));
        if (stB != null)
            result -= 1;
        if (result == 0)
        {
                result = a.Info.goods - b.Info.goods;
            }
        return result;
    }
    /// <summary>
    /// Instantiates the prefab under itemContent, binds the goods and records the control so later
    /// price updates can reach it.
    /// </summary>
    void AddItem(DraroTia.ShopData data)
    {
        GameObject go = GameObjectUtil.CreateItem(itemPrefab, itemContent);
        NewShopItemCtrl ctrl = go.GetComponent<NewShopItemCtrl>();
        ctrl.SetData(data);
        lstItemCtrls.Add(ctrl);
    }

    /// <summary>
    /// Adds at most 15 items per frame and waits for the frame end between batches, e.g. 40 goods
    /// load as 15, 15 and 10 over three frames; an empty list adds nothing.
    /// </summary>
    IEnumerator LoadShop(List<DraroTia.ShopData> lst)
    {
        int index = 0;
        int to = 0;
        while (index < lst.Count)
        {
            to = Math.Min(index + 15, lst.Count);
            for (int i = index; i < to; i++)
            {
                AddItem(lst[i]);
            }
            index = to;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Writes the localized count and keeps the countdown text visible only while
    /// MoneyShopRefreshTimes is below 10.
    /// </summary>
    void ShowRefreshTimes()
    {
        int refreshTimes = PlayerMgr.Instance.Player.Profile.MoneyShopRefreshTimes;
        if (txtRefreshTimes != null)
        {
            txtRefreshTimes.text = string.Format(LanguageMgr.Instance.GetText("ShopDlg_8", ""), refreshTimes);
        }
        txtRefreshTime.gameObject.SetActive(refreshTimes < 10);
    }

    void ShowNeiliTip()
    {
        if (tipTxt == null) return;
        string showTxt = string.Empty;
        // Looks up the next stage for the player's current NeiliID and tab; when none is found the
        // tip is set to an empty string.
        int iNeiliid = PlayerMgr.Instance.Player.Profile.NeiliID;
        NeiliInfo neili = ConfigMgr.Instance.GetShopNextStage(iNeiliid, this.type);
        if (neili != null)
        {
            showTxt = string.Format(LanguageMgr.Instance.GetText("SHOPDLG_275", "内力达到{0}{1}后，刷新集市将有机会出现更高级的货物"), neili.level_name, neili.sub_level_name);
        }
        tipTxt.text = showTxt;
    }

    /// <summary>
    /// Sends the current type; the callback either shows the server's failure text and stops, or
    /// shows a success message and redraws whatever tab is open when the reply arrives.
    /// </summary>
    void RequestRefresh()
    {
        Dbase para = new Dbase();
        para.Add("type", this.type);
        GameSession.Instance.SendAsyn_Lock(MsgID.CMD_SHOP_FEFRESH, para,
            delegate (Dbase res)
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }

                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("SHOPDLG_314", "商店进货成功！"));
                this.Refresh();
            });
    }

    /// <summary>
    /// Null entries are skipped, which covers rows whose objects were destroyed after the list was
    /// built.
    /// </summary>
    void RefreshPrice()
    {
        for (int i = 0; i < lstItemCtrls.Count; i++)
        {
            if (lstItemCtrls[i] != null)
            {
                lstItemCtrls[i].RefreshPrice();
            }
        }
    }

    /// <summary>
    /// The disband text always updates, but prices are redrawn only while tab 2 is open.
    /// </summary>
    void OnDisbandChanged(object oldval, object newval)
    {
        disbandTxt.text = PlayerMgr.Instance.Player.Profile.DisbandCoin.ToString();
        if (this.type == 2)
        {
            RefreshPrice();
        }
    }

    /// <summary>
    /// Reads MoneyShopRefreshTimes_Daily from the statistics profile and does nothing off tab 1;
    /// red points are re-evaluated only when that count is 1 or less.
    /// </summary>
    void OnRefreshTimesChanged(object oldval, object newval)
    {
        if (this.type == 1)
        {
            int times = PlayerMgr.Instance.Player.StatisticProfile.MoneyShopRefreshTimes_Daily;
            if (txtRefreshTimes != null)
            {
                txtRefreshTimes.text = string.Format(LanguageMgr.Instance.GetText("ShopDlg_8", ""), times);
            }
            if (times <= 1)
            {
                RedPointMgr.Instance.Perform("ShopDlg", null);
                RedPointMgr.Instance.Perform(2, null);
            }
        }
    }

    /// <summary>
    /// Money and gem changes only redraw prices, on tabs 1 and 0 respectively; their texts are
    /// updated by Refresh.
    /// </summary>
    void OnMoneyChanged(object oldval, object newval)
    {
        if (this.type == 1)
        {
            RefreshPrice();
        }
    }

    void OnGemChanged(object oldval, object newval)
    {
        if (this.type == 0)
        {
            RefreshPrice();
        }
    }

    /// <summary>
    /// Any of the three last-refresh keys changing triggers a full Refresh, which reloads the list
    /// and restarts both countdowns.
    /// </summary>
    void OnLastRefreshTimeChanged(object oldval, object newval)
    {
        Refresh();
    }

    #region 跳转
    private void JumpRegister()
    {
        // Each jump id turns on one tab toggle, whose listener sets type and refreshes; a toggle
        // that is already on raises no change event, so jumping to the open tab does nothing.
        JumpMgr.Instance.Register(201, OnBtnMoney);
        JumpMgr.Instance.Register(202, OnBtnDisband);
        JumpMgr.Instance.Register(203, OnBtnGem);

    }
    private void OnBtnMoney()
    {
        Tg1.isOn = true;
    }
    private void OnBtnDisband()
    {
        Tg2.isOn = true;
    }
    private void OnBtnGem()
    {
        Tg0.isOn = true;
    }


    /// <summary>
    /// Computes the next refresh time on the GetTime scale, then either runs the countdowns or,
    /// when a day or more remains, shows a whole-day count.
    /// </summary>
    void BeginCDCtrl()
    {
        PlayerData player = PlayerMgr.Instance.Player;

        cdCtrl1.Stop();
        cdCtrl2.Stop();
        int rt = PlayerMgr.Instance.Player.Profile.MoneyShopRefreshTimes;
        long refreshTime = 0;
        int refreshInterval = 0;
        int passDays = 0;
        System.DateTime lastRefreshTime;
        DateTime nextRefreshTime;
        if (this.type == 1)
        {
            // The money tab adds a fixed 7200000 to the last money refresh time instead of using
            // an 08:00 boundary.
            refreshTime = player.Profile.LastMoneyShopRefreshTime + 7200000L; 
        }
        else
        {
            // This branch serves tabs 0 and 2, so the type <= 1 tests pick NormalShopTime and
            // LastMorningRefreshTime for tab 0, and DisbandShopTime and LastMonthRefreshTime for
            // tab 2.
            refreshInterval = this.type <= 1 ? GlobalConst.NormalShopTime : GlobalConst.DisbandShopTime;
            lastRefreshTime = TimeUtil.GetDateTime(this.type <= 1 ? player.Profile.LastMorningRefreshTime : player.Profile.LastMonthRefreshTime);
            // Before 08:00 the next refresh is 08:00 the same day; otherwise it is 08:00 after the
            // interval, e.g. 14:00 with interval 3 gives 08:00 three days later.
            if (lastRefreshTime.Hour < 8)
            {
                nextRefreshTime = lastRefreshTime.Date.AddHours(8);
            }
            else
            {
                nextRefreshTime = lastRefreshTime.Date.AddDays(refreshInterval).AddHours(8);
            }
            refreshTime = TimeUtil.GetTime(nextRefreshTime);
        }
        // Integer division truncates: 1.5 days left gives 1, 20 hours gives 0, and a time already
        // past gives 0 or a negative number, all of which count as under one day.
        passDays =(int)((refreshTime - TimeUtil.GetTime(System.DateTime.Now))/86400000L);

        if (passDays < 1)
        {
            // The visibility test uses MoneyShopRefreshTimes on every tab, not only tab 1.
            this.txtRefreshTime.gameObject.SetActive(rt < 10);
            cdCtrl1.SetData(refreshTime, t =>
                {
                    if (this.type == 1)
                    {
                        this.txtRefreshTime.text = string.Format(LanguageMgr.Instance.GetText("SHOPDLG_474", "下次进货次数增加：{0}"), DlgHelper.GetTimeDesc(t));
                    }
                    else
                    {
                        this.txtRefreshTime.text = string.Format(LanguageMgr.Instance.GetText("SHOPDLG_425", "下次自动进货：{0}"), DlgHelper.GetTimeDesc(t));
                    }
                }, () =>
            {
                cdCtrl1.Stop();
            });
            // With zero refreshes left on tab 1 the button is disabled and its label shows the
            // countdown; cdCtrl2's end callback only stops it, so the button stays disabled until
            // the next Refresh re-enables it.
            if (rt == 0 && this.type == 1)
            {
                cdCtrl2.SetData(refreshTime, t =>
                {
                    this.btnMoneyRefresh.interactable = false;
                    this.btnMoneyRefresh.GetComponentInChildren<Text>().text = string.Format("<color=white>{0}</color>", DlgHelper.GetTimeDesc(t));
                }, () =>
                {
                    cdCtrl2.Stop();
                });
            }
            else
            {
                this.btnMoneyRefresh.interactable = true;
                this.btnMoneyRefresh.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("ShopDlg_3", "进货");
            }
        }
        else
        {
            // With a day or more left only the day count is shown; both countdowns were already
            // stopped, and the button state is left as it was.
            this.txtRefreshTime.text = string.Format(LanguageMgr.Instance.GetText("SHOPDLG_448", "下次自动进货：{0}天"), passDays);
        }
    }

    /// <summary>
    /// Profile listeners exist only while the shop state is selected; the removal list matches the
    /// additions one for one.
    /// </summary>
    void OnShopSelected(bool isOn)
    {
        if (isOn)
        {
            PlayerMgr.Instance.Player.Profile.AddListener("money", OnMoneyChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("gem", OnGemChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("dCoin", OnDisbandChanged);
            PlayerMgr.Instance.Player.StatisticProfile.AddListener("33", OnRefreshTimesChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("lmsrft", OnLastRefreshTimeChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("lmrt", OnLastRefreshTimeChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("lmonrt", OnLastRefreshTimeChanged);
        }
        else
        {
            PlayerMgr.Instance.Player.Profile.RemoveListener("money", OnMoneyChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("gem", OnGemChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("dCoin", OnDisbandChanged);
            PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("33", OnRefreshTimesChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("lmsrft", OnLastRefreshTimeChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("lmrt", OnLastRefreshTimeChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("lmonrt", OnLastRefreshTimeChanged);
        }
    }
    #endregion
}
