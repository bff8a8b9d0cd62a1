/*
 * Builds the game's main screen: a top bar showing the player's gem, money, score, age and
 * internal-power level, plus a bottom row of tab buttons that each open a dialog in the bottom
 * group. Awake looks up the controls, wires clicks, jump ids, profile listeners and a data-sync
 * routine; Start then locks gated tabs, fills in the text and opens the practice tab. Each tab
 * handler follows one path: check the gate, mark its button selected through UpdateState, show and
 * fill its dialog, clear red points, record first-visit unlock state, and report the tab number
 * through UpdateDlgState. CurBtn and curState hold the current tab, and profile listeners keep the
 * top bar in step with later changes.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainDlg : MonoBehaviour
{
    /// <summary>
    /// Last tab number passed to UpdateDlgState; -1 means no tab has been reported yet, so there is
    /// nothing to clear.
    /// </summary>
    int curState = -1;
    private Text txtAge;
    private Text txtLevel;
    private Text txtMoney;
    private Text txtGem;
    private Text txtScore;
    private Text txtQQ;
    private Button btnHero;
    private Button btnShop;
    private Button btnPractice;
    private Button btnFight;
    private Button btnBag;
    private Button btnChat;
    private Button btnHome;
    private GameObject goTopBar;

    private void Awake()
    {
        // init ui
        UICtrlPair picp = GetComponent<UICtrlPair>();
        // Each control is looked up by its name in the UICtrlPair on this object, so these names
        // must match the prefab's entries.
        this.txtAge = picp.GetCtrlComponent<Text>("txtAge");
        this.txtLevel = picp.GetCtrlComponent<Text>("txtLevel");
        this.txtMoney = picp.GetCtrlComponent<Text>("txtMoney");
        this.txtGem = picp.GetCtrlComponent<Text>("txtGem");
        this.txtScore = picp.GetCtrlComponent<Text>("txtScore");
        this.txtQQ = picp.GetCtrlComponent<Text>("txtQQ");
        this.goTopBar = picp.GetCtrl("topbar");

        this.btnHero = picp.GetCtrlComponent<Button>("btnHero");
        this.btnShop = picp.GetCtrlComponent<Button>("btnShop");
        this.btnPractice = picp.GetCtrlComponent<Button>("btnPractice");
        this.btnFight = picp.GetCtrlComponent<Button>("btnFight");
        this.btnBag = picp.GetCtrlComponent<Button>("btnBag");
        this.btnChat = picp.GetCtrlComponent<Button>("btnChat");
        this.btnHome = picp.GetCtrlComponent<Button>("btnHome");

        // Tab handlers are wired here and also reachable through JumpRegister, so a tab opened by
        // either route runs the same path.
        this.btnHero.onClick.AddListener(this.OnHeroBtn);
        this.btnShop.onClick.AddListener(this.OnShopBtn);
        this.btnPractice.onClick.AddListener(this.OnPracticeBtn);
        this.btnFight.onClick.AddListener(this.OnFightBtn);
        this.btnBag.onClick.AddListener(this.OnBagBtn);
        this.btnChat.onClick.AddListener(this.OnChatBtn);
        this.btnHome.onClick.AddListener(this.OnHomeBtn);

        // jump
        this.JumpRegister();

        // Each profile key gets a handler that is passed the old and new values; OnDestroy removes
        // the same delegates for the same keys.
        PlayerMgr.Instance.Player.Profile.AddListener("gem", this.OnGemChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("money", this.OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("age", this.OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("nlexp", this.OnExpChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("task", this.OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", this.OnMainStageChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("score", this.OnForceScoreChanged);

        // register clicks
        EventTriggerListener.Get(this.txtQQ.gameObject).onPointerClick.AddListener(this.OnQQBtn);
        // The age and level texts open explanation tips when tapped, and the QQ text opens a link.
        EventTriggerListener.Get(this.txtAge.gameObject).onPointerClick.AddListener(this.OnAgeClick);
        EventTriggerListener.Get(this.txtLevel.gameObject).onPointerClick.AddListener(this.OnLevelClick);

        // The instance id is the routine's key, so OnDestroy can remove exactly this dialog's
        // routine with the same string.
        IDirtyObject.RegisterSyncRoutine(0, GetInstanceID().ToString(), OnSyncPlayerData);

        // Gives the top bar its own Canvas with override sorting so it draws by its own sorting
        // order, plus a GraphicRaycaster so its controls still receive clicks on that nested
        // canvas. Existing components are reused, so repeated shows do not stack duplicates.
        EventSystemManager.Instance.AddListener("ShowMainTopBar", d =>
        {
            var c = goTopBar.GetComponent<Canvas>();
            if (c == null) c = goTopBar.AddComponent<Canvas>();
            c.overrideSorting = true;
            c.sortingOrder = 11;
            var r = goTopBar.GetComponent<GraphicRaycaster>();
            if (r == null) r = goTopBar.AddComponent<GraphicRaycaster>();
        });
        // The raycaster is removed before the Canvas because Unity's GraphicRaycaster requires a
        // Canvas on the same object.
        EventSystemManager.Instance.AddListener("HideMainTopBar", d =>
        {
            var r = goTopBar.GetComponent<GraphicRaycaster>();
            if (r != null) DestroyObject(r);
            var c = goTopBar.GetComponent<Canvas>();
            if (c != null) DestroyObject(c);
        });

        // Registered in Awake so the key already exists when Start calls Perform for "MainDlg".
        RedPointMgr.Instance.Register("MainDlg", this.transform);
    }

    private void OnDestroy()
    {
        // Every removal mirrors an AddListener call in Awake.
        PlayerMgr.Instance.Player.Profile.RemoveListener("gem", this.OnGemChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("money", this.OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("age", this.OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("nlexp", this.OnExpChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("task", this.OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", this.OnMainStageChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("score", this.OnForceScoreChanged);

        IDirtyObject.UnregisterSyncRoutine(0, GetInstanceID().ToString());
    }

    void OnApplicationFocus(bool focus)
    {
        // On regaining focus, the client reports activation to the server, but only when a session
        // exists.
        if (focus && GameSession.Instance != null)
        {
            GameSession.Instance.SendAsyn(MsgID.CMD_CLIENT_ACTIVATE, null, null, true, 4000, false);
        }
    }

    /// <summary>
    /// Button of the tab that was last selected; UpdateState reads it to tell when the shop tab is
    /// being left.
    /// </summary>
    private Button CurBtn;

    void Start()
    {
        // CurBtn must be set before OnPracticeBtn runs, because UpdateState compares against it;
        // starting on practice means no shop close is triggered.
        CurBtn = btnPractice;
        this.SetFuncActive();
        this.ShowInfo();
        this.OnPracticeBtn();
        // The zeros stand for old and new values that the handler ignores.
        this.OnTaskChanged(0, 0);
        this.DealRedPoint_Hero();
        this.DealRedPoint_JS();
        RedPointMgr.Instance.Perform("MainDlg", null);
        this.ShowGrowTip();
        // 激活新手指引
        this.ActivateGuide();
    }

    void ShowInfo()
    {
        // Reads the profile once at startup; after that the profile listeners rewrite the same
        // texts.
        this.txtGem.text = PlayerMgr.Instance.Player.Profile.Gem.ToString();
        this.txtMoney.text = PlayerMgr.Instance.Player.Profile.Money.ToString();
        this.txtScore.text = string.Format(LanguageMgr.Instance.GetText("MainDlg_2", ""), PlayerMgr.Instance.Player.Profile.ForceScore);
        this.txtQQ.text = string.Format(LanguageMgr.Instance.GetText("MAINDLG_172", "加Q群领密令 {0}"), GlobalConst.QQ);
        int age = PlayerMgr.Instance.Player.Profile.Age;
        // For example, age 10 formats as the age title from ConfigHelper followed by 10.
        this.txtAge.text = string.Format(LanguageMgr.Instance.GetText("MAINDLG_175", "{0} {1}岁"), Game.Config.ConfigHelper.GetTitleOfAge(age), age);

        this.ShowNeili();
    }

    // set show and hide when start game
    private void SetFuncActive()
    {
        // not active
        this.LockBtn(this.btnShop);
        // LockBtn keeps each button visible but shows its lock marker; the unlock callbacks
        // registered below reverse this.
        this.LockBtn(this.btnBag);
        this.LockBtn(this.btnFight);
        this.LockBtn(this.btnHero);
        this.LockBtn(this.btnHome);
        // Chat is not locked here; it is handed to FuncActivateMgr with an age-based activation
        // id.
        FuncActivateMgr.Instance.RegisterFunc(this.btnChat.gameObject, FuncActivateMgr.Age_Chat);

        // change state
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DlgShop, OnShopUnlock);
        // Each DlgID is tied to the callback that unlocks its button.
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DlgPack, OnPackUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DlgMap, OnMapUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DlgHero, OnHeroUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DlgHome, OnHomeUnlock);
    }

    private void LockBtn(Button btn)
    {
        // Locked buttons stay visible; the lock state is shown only by the "lock" child and the
        // text colour.
        btn.gameObject.SetActive(true);
        // The "lock" child is optional thanks to the null-conditional, but "NotSelected" with a
        // Text below it is required, or the next line throws.
        btn.transform.Find("lock")?.gameObject.SetActive(true);
        // Locked tabs get the grey hex colour, and UnlockBtn sets a different colour.
        DlgHelper.ChangeColor(btn.transform.Find("NotSelected").GetComponentInChildren<Text>(), "9e9e9e");
    }

    private void UnlockBtn(Button btn)
    {
        btn.gameObject.SetActive(true);
        btn.transform.Find("lock")?.gameObject.SetActive(false);
        DlgHelper.ChangeColor(btn.transform.Find("NotSelected").GetComponentInChildren<Text>(), "fff773");
    }

    private void OnHeroUnlock()
    {
        // UnlockBtn activates the button as well, so this line does nothing extra.
        this.btnHero.gameObject.SetActive(true);
        this.UnlockBtn(this.btnHero);
    }

    private void OnMapUnlock()
    {
        this.btnFight.gameObject.SetActive(true);
        this.UnlockBtn(this.btnFight);
    }

    private void OnShopUnlock()
    {
        this.btnShop.gameObject.SetActive(true);
        this.UnlockBtn(this.btnShop);
    }

    private void OnPackUnlock()
    {
        this.btnBag.gameObject.SetActive(true);
        this.UnlockBtn(this.btnBag);
    }

    private void OnHomeUnlock()
    {
        this.btnHome.gameObject.SetActive(true);
        this.UnlockBtn(this.btnHome);
    }

    private void JumpRegister()
    {
        // Jump ids 1 to 6 match the numbers each handler passes to UpdateDlgState: hero 1, shop 2,
        // practice 3, fight 4, bag 5, home 6. Chat has no jump id.
        JumpMgr.Instance.Register(1, this.OnHeroBtn);
        JumpMgr.Instance.Register(2, this.OnShopBtn);
        JumpMgr.Instance.Register(3, this.OnPracticeBtn);
        JumpMgr.Instance.Register(4, this.OnFightBtn);
        JumpMgr.Instance.Register(5, this.OnBagBtn);
        JumpMgr.Instance.Register(6, this.OnHomeBtn);
    }

    void ShowNeili()
    {
        int id = PlayerMgr.Instance.Player.Profile.NeiliID;
        // Ids below 2 hide the whole level panel (the text's parent) and skip the config lookup.
        if (id < 2)
        {
            this.txtLevel.transform.parent.gameObject.SetActive(false);
            return;
        }

        this.txtLevel.transform.parent.gameObject.SetActive(true);
        NeiliInfo info = ConfigMgr.Instance.GetNeiliInfo(id);
        // The progress fraction is scaled to a percentage and shown with one decimal; for example
        // 0.4567 becomes "45.7%" after the level name.
        float progress = ConfigHelper.GetNeiliExpProgress(id, PlayerMgr.Instance.Player.Profile.NeiliExp);
        progress *= 100;
        // A sub-level name of "0" marks a level without a sub-level, so only the level name comes
        // before the percentage.
        if (info.sub_level_name.Equals("0"))
        {
            this.txtLevel.text = string.Format("{0}{1:F1}%", info.level_name, progress);
        }
        else
        {
            this.txtLevel.text = string.Format("{0}{1}{2:F1}%", info.level_name, info.sub_level_name, progress);
        }
    }

    private void OnHeroBtn()
    {
        // A failed gate check returns before anything changes, so the tab, dialog and state stay
        // as they were.
        if (!FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgHero, true))
        {
            return;
        }
        this.UpdateState(this.btnHero);
        DlgHeroInfo dlg = DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Bottom, null).GetComponent<DlgHeroInfo>();
        if (dlg != null)
        {
            // Passes the hero token from the player's HeroMgr.
            dlg.SetData(PlayerMgr.Instance.Player.HeroMgr.GetHeroToken(), true, true);
        }
        // Opening the hero tab marks its red point as known and then makes RedPointMgr refresh the
        // hero entry.
        RedPointHelper.Instance.SetKnown("HeroKnown");
        RedPointMgr.Instance.Perform(DlgID.DlgHero, null);

        // 激活系统解锁
        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgHero))
        {
            // The first visit marks the system as known and shows the arrow; later visits find it
            // known and skip both steps.
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgHero);
            // 箭头提示未解锁系统
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgHero);
        }

        // Reported after the dialog is shown; a repeat of the same tab is ignored inside
        // UpdateDlgState.
        UpdateDlgState(1);
    }

    private void OnShopBtn()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgShop, true))
        {
            return;
        }
        this.UpdateState(this.btnShop);
        ShopDlg dlg = DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom, null).GetComponent<ShopDlg>();
        if (dlg != null)
        {
            dlg.SetData();
        }

        // Red-point clearing for the market runs only while the shop button is active; it both
        // marks it known and stamps the daily time.
        if (this.btnShop.gameObject.activeSelf)
        {
            // 商店或市场有红点，进入商店就去除
            RedPointHelper.Instance.SetKnown("marketKnown");
            RedPointHelper.Instance.SetTime("marketdaily");
            RedPointMgr.Instance.Perform(DlgID.DlgShop, null);
            RedPointMgr.Instance.Perform("ShopDlg", null);
        }

        // 激活系统解锁
        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgShop))
        {
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgShop);
            // 箭头提示未解锁系统
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgShop);
        }

        UpdateDlgState(2);
    }

    /// <summary>
    /// 关闭集市
    /// </summary>
    private void OnHomeClose()
    {
        // Closes ShopDlg if it is open; UpdateState calls this when leaving the shop tab.
        GameObject go = DlgMgr.Instance.FindDlg("ShopDlg");
        if (go != null)
        {
            ShopDlg dlg = go.GetComponent<ShopDlg>();
            if (dlg != null)
            {
                dlg.Close();
            }
        }
    }

    private void OnPracticeBtn()
    {
        // The practice tab has no gate check and no first-visit bookkeeping, so it is always
        // reachable, including from Start.
        this.UpdateState(this.btnPractice);
        DlgPractice dlg = DlgMgr.Instance.ShowDlg("DlgPractice", DlgGroup.Bottom, null).GetComponent<DlgPractice>();
        if (dlg != null)
        {
            dlg.SetData();
        }
        UpdateDlgState(3);
    }

    private void OnFightBtn()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgMap, true))
        {
            return;
        }
        this.UpdateState(this.btnFight);
        MapDlg dlg = DlgMgr.Instance.ShowDlg("MapDlg", DlgGroup.Bottom, null).GetComponent<MapDlg>();
        if (dlg != null)
        {
            // The two -1 arguments are passed to SetData unchanged.
            dlg.SetData(-1, -1);
        }
        UpdateDlgState(4);

        // Clears the wander red point and stamps the daily challenge time, but only while the
        // fight button is active.
        if (this.btnFight.gameObject.activeSelf)
        {
            RedPointHelper.Instance.SetKnown("WanderKnown");
            RedPointHelper.Instance.SetTime("ChallengeDaily");
            RedPointMgr.Instance.Perform(DlgID.DlgMap, null);
        }

        // 激活系统解锁
        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgMap))
        {
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgMap);
            // 箭头提示未解锁系统
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgMap);
        }
    }

    private void OnBagBtn()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgPack, true))
        {
            return;
        }
        this.UpdateState(this.btnBag);

        PackDlg dlg = DlgMgr.Instance.ShowDlg("PackDlg", DlgGroup.Bottom, null).GetComponent<PackDlg>();
        if (dlg != null)
        {
            dlg.SetData();
        }
        // The bag's red point is hidden directly on the button transform instead of going through
        // RedPointMgr.Perform.
        RedPointHelper.Instance.HideRedPoint(this.btnBag.transform);

        // 激活系统解锁
        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgPack))
        {
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgPack);
            // 箭头提示未解锁系统
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgPack);
        }
        UpdateDlgState(5);
    }

    private void OnHomeBtn()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgHome, true))
        {
            return;
        }

        // 激活系统解锁
        if (!SystemUnlockMgr.Instance.CheckKnown(DlgID.DlgHome))
        {
            SystemUnlockMgr.Instance.SetKnown(DlgID.DlgHome);
            // 箭头提示未解锁系统
            SystemUnlockMgr.Instance.ShowFuncArrow(DlgID.DlgHome);
        }

        this.UpdateState(this.btnHome);

        TentDlg dlg = DlgMgr.Instance.ShowDlg("TentDlg", DlgGroup.Bottom, null).GetComponent<TentDlg>();
        if (dlg != null)
        {
            dlg.SetData();
        }
        RedPointMgr.Instance.Perform(DlgID.DlgHome, null);
        UpdateDlgState(6);
    }

    private void OnChatBtn()
    {
        // Chat has no gate, no jump id and no UpdateDlgState call, so curState keeps the previous
        // tab number.
        this.UpdateState(this.btnChat);
        ChatBigDlg chatDlg = DlgMgr.Instance.ShowDlg("ChatDlg", DlgGroup.Bottom, null).GetComponent<ChatBigDlg>();
        if (chatDlg != null)
        {
            chatDlg.ShowData();
        }
    }

    private void HideAll()
    {
    }

    private void UpdateState(Button btn)
    {
        // Selects only the button that matches; each of the others switches to its NotSelected
        // look.
        this.HideAll();
        this.SetBtnSelected(this.btnHero, btn == this.btnHero);
        this.SetBtnSelected(this.btnShop, btn == this.btnShop);
        // Checked before CurBtn is overwritten: leaving the shop tab closes ShopDlg, while
        // selecting the shop again does not.
        if (this.CurBtn == this.btnShop && btn != this.btnShop)
        {
            this.OnHomeClose();
        }
        this.SetBtnSelected(this.btnPractice, btn == this.btnPractice);
        this.SetBtnSelected(this.btnFight, btn == this.btnFight);
        this.SetBtnSelected(this.btnBag, btn == this.btnBag);
        this.SetBtnSelected(this.btnChat, btn == this.btnChat);
        this.SetBtnSelected(this.btnHome, btn == this.btnHome);
        // Stored last, so the check above still sees the previous tab.
        this.CurBtn = btn;
    }

    private void SetBtnSelected(Button btn, bool selected)
    {
        // Each tab button must have "Selected" and "NotSelected" children, or Find returns null
        // and this throws.
        GameObject goSelected = btn.transform.Find("Selected").gameObject;
        GameObject goNotSelected = btn.transform.Find("NotSelected").gameObject;
        goSelected.SetActive(selected);
        goNotSelected.SetActive(!selected);
    }

    private void OnCdKeyBtn()
    {
        // The callback receives the entered key and sends it to the server as the "key" field.
        SingleInstance<MsgBoxMgr>.Instance.ShowInputMessage(LanguageMgr.Instance.GetText("MAINDLG_343", "密令"), (key) =>
        {
            // send cdkey
            Dbase send = new Dbase();
            send.Add("key", key);
            GameSession.Instance.SendAsyn(MsgID.CMD_CDKEY, send, (res) =>
            {
                // On failure the server's description is shown as a tip and no bonus dialog opens.
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                List<Dbase> bonuslst = res.QueryList<Dbase>("bonusLst");
                // The bonus dialog opens only for a non-empty bonus list, so a successful reply
                // with no bonuses shows nothing.
                if (bonuslst != null && bonuslst.Count > 0)
                {
                    DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle, null).GetComponent<BonusDlg>().SetData(bonuslst, "", false);
                }
            }, true, 4000, false);
        });
    }

    private void OnPawnshopBtn()
    {

    }


    void OnTaskBtn()
    {
    }

    void OnProductBtn()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle, null);
    }

    void OnPlusBtn()
    {
        // Sends the request with no payload and no response handler.
        GameSession.Instance.SendAsyn(MsgID.CMD_SHOWMEMONEY, null, null, true, 4000, false);
    }

    void OnQQBtn(PointerEventData data)
    {
        // Opens the configured QQ link in the system's URL handler.
        Application.OpenURL(GlobalConst.QQLink);
    }

    void OnTestBtn()
    {
        // Passes rule id 9 and an empty int array.
        DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle, null).GetComponent<RuleDlg>().SetData(9, Array.Empty<int>());
    }

    void OnSignBtn()
    {
        DlgMgr.Instance.ShowDlg("SignDlg", DlgGroup.Middle, null).GetComponent<SignDlg>().SetData();
    }

    void OnMailBtn()
    {

    }

    void OnFriendBtn()
    {

    }

    private void OntxtGemClick(PointerEventData data)
    {
        //测试中英文切换
        GlobalConst.myLanguage = (GlobalConst.myLanguage == LanguageType.Chinese_Simple) ? LanguageType.English : LanguageType.Chinese_Simple;
        // After the config reloads, every dialog is destroyed, the client session is reset and
        // MainDlg is shown again, so the UI is rebuilt in the new language.
        ConfigMgr.Instance.Init();

        DlgMgr.Instance.DestroyAllDlg();
        GameSession.Instance.DebugDestoryCurClient();
        DlgMgr.Instance.ShowDlg("MainDlg", DlgGroup.Normal, null);
    }

    private void OnAgeClick(PointerEventData data)
    {
        // The tip title is the title for the current age, and its body is a table joined from
        // localized lines, each with a built-in default.
        string title = Game.Config.ConfigHelper.GetTitleOfAge(PlayerMgr.Instance.Player.Profile.Age);
        string info = LanguageMgr.Instance.GetText("MAINDLG_426", "  年龄阶段      疲劳度基础上限      周期\n") +
        LanguageMgr.Instance.GetText("MAINDLG_427", "  婴儿→孩提             50            2回合/年\n") +
        LanguageMgr.Instance.GetText("MAINDLG_428", "  垂髫→黄口            100           2回合/年\n") +
        LanguageMgr.Instance.GetText("MAINDLG_429", "  总角→舞象            200           20秒/月\n") +
        LanguageMgr.Instance.GetText("MAINDLG_430", "       弱冠                 250           30秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_431", "       而立                 300           45秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_432", "       不惑                 350           60秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_433", "      知天命               350           90秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_434", "       花甲                 300          120秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_435", "       古稀                 250          180秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_436", "       耄耋                 200          240秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_437", "       鲐背                 200          240秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_438", "       期颐                 200          240秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_439", "       人瑞                 200          240秒/日\n") +
        LanguageMgr.Instance.GetText("MAINDLG_440", "       宗祖                 200          240秒/日");

        // The tip is anchored to the age text's transform.
        DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(title, info, this.txtAge.transform);
    }

    private void OnLevelClick(PointerEventData data)
    {
        // The level table is built the same way, and its title reuses the level text currently
        // shown.
        string info = LanguageMgr.Instance.GetText("MAINDLG_449", "  内力阶段        基础修炼速度\n") +
LanguageMgr.Instance.GetText("MAINDLG_450", "     一阶                    5\n") +
LanguageMgr.Instance.GetText("MAINDLG_451", "     二阶                   10\n") +
LanguageMgr.Instance.GetText("MAINDLG_452", "     三阶                   20\n") +
LanguageMgr.Instance.GetText("MAINDLG_453", "     四阶                   40\n") +
LanguageMgr.Instance.GetText("MAINDLG_454", "     五阶                   60\n") +
LanguageMgr.Instance.GetText("MAINDLG_455", "     六阶                   80\n") +
LanguageMgr.Instance.GetText("MAINDLG_456", "     七阶                  120\n") +
LanguageMgr.Instance.GetText("MAINDLG_457", "     八阶                  160\n") +
LanguageMgr.Instance.GetText("MAINDLG_458", "     九阶                  200\n") +
LanguageMgr.Instance.GetText("MAINDLG_459", "     十阶                     \n") +
LanguageMgr.Instance.GetText("MAINDLG_460", "  炼精化气                    \n") +
LanguageMgr.Instance.GetText("MAINDLG_461", "  练气化神                    \n") +
LanguageMgr.Instance.GetText("MAINDLG_462", "  炼神还虚                    \n") +
LanguageMgr.Instance.GetText("MAINDLG_463", "  练虚合道                      ");
        DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(this.txtLevel.text, info, this.txtLevel.transform);
    }

    private void ShowGrowTip()
    {
        // Asks the server for growth results once, during Start.
        GameSession.Instance.SendAsyn(MsgID.CMD_GROW, null, (Dbase res) =>
        {
            // An empty or null reply means there is nothing to show, so no error tip appears
            // either.
            if (res!=null&&res.Count>0)
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                // OnGrowDlgClosed runs with the data when the growth dialog closes.
                DlgMgr.Instance.ShowDlg("GrowTipDlg", DlgGroup.Middle, null).GetComponent<GrowTipDlg>().SetData(res, this.OnGrowDlgClosed);
            }
        }, true, 4000, false);    
    }

    private void OnGrowDlgClosed(Dbase db)
    {
        // Switches to the practice tab first, then fetches the practice dialog's component again
        // to hand it the growth data.
        OnPracticeBtn();
        DlgPractice dlg = DlgMgr.Instance.ShowDlg("DlgPractice", DlgGroup.Bottom, null).GetComponent<DlgPractice>();
        if (dlg != null)
        {
            dlg.GrowProp(db);
        }
    }

    /// <summary>
    /// 激活新手指引
    /// </summary>
    private void ActivateGuide()
    {
        //开启指引 已出生
        if (PlayerMgr.Instance.Player.Profile.Age == 0 && !RedPointHelper.Instance.CheckKnown("guide1"))
        {
            DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null).GetComponent<GuideDlg>().SetData(1);
            RedPointHelper.Instance.SetKnown("guide1");
        }
        else if (PlayerMgr.Instance.Player.Profile.Age == 10 && !RedPointHelper.Instance.CheckKnown("guide2"))
        {
            DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null).GetComponent<GuideDlg>().SetData(2);
            RedPointHelper.Instance.SetKnown("guide2");
        }
    }

    private void DealRedPoint_Hero()
    {
    }

    private void DealRedPoint_JS()
    {
    }

    private void DealRedPoint(int stageid)
    {
    }

    private void OnGemChanged(object oldval, object newval)
    {
        // The profile must fire these keys with boxed ints; any other type makes the cast throw.
        this.txtGem.text = ((int)newval).ToString();
    }

    private void OnMoneyChanged(object oldval, object newval)
    {
        this.txtMoney.text = ((int)newval).ToString();
    }

    private void OnAgeChanged(object oldval, object newval)
    {
        int age = (int)newval;
        // Same format as ShowInfo, then the guide check runs again because guide 2 depends on age.
        this.txtAge.text = string.Format(LanguageMgr.Instance.GetText("MAINDLG_175", "{0} {1}岁"), Game.Config.ConfigHelper.GetTitleOfAge(age), age);

        this.ActivateGuide();
    }

    private void OnExpChanged(object oldval, object newval)
    {
        // Any experience change redraws the whole level text, and can also hide or show its panel.
        this.ShowNeili();
    }

    private void OnTaskChanged(object oldval, object newval)
    {
    }

    private void OnMainStageChanged(object oldval, object newval)
    {
        // Needs the new main-stage value to be a boxed int.
        DealRedPoint((int)newval);
    }

    private void OnForceScoreChanged(object oldval, object newval)
    {
        // Ignores the passed value and reads ForceScore from the profile again.
        this.txtScore.text = string.Format(LanguageMgr.Instance.GetText("MainDlg_2", ""), PlayerMgr.Instance.Player.Profile.ForceScore);
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // Syncs that arrive while the main screen is inactive are dropped.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        if (d != null)
        {
            try
            {
                if (d is Stuff)
                {
                    var dialog = DlgMgr.Instance.FindDlg("PackDlg");
                    // While the pack dialog is open and active, item syncs are ignored here.
                    if (dialog != null && dialog.activeSelf) return;
                    // 同步物品
                    Stuff stuff = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(((DataObject)d).Index);
                    if (stuff == null)
                    {
                        return;
                    }
                    // 封印魔石
                    if (100 == stuff.stInfo.type)
                    {
                        this.DealRedPoint_Hero();
                    }
                }
                else if (d is Skill && dirtyFields.ContainsKey("token"))
                {
                    // 同步技能
                    Skill skill = (Skill)d;
                    // Skills with priv set are skipped; for the rest, IsCheck is reset before the
                    // hero red point is recomputed.
                    if (skill.priv)
                    {
                        return;
                    }
                    skill.IsCheck = false;
                    this.DealRedPoint_Hero();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null dirtyFields, is logged by message only
                // and swallowed, so one bad sync does not reach the caller.
                LogHelper.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// Reports the new tab as the selected-tab state and clears the previous one. Repeating the
    /// current state is skipped, and the first call has nothing to clear.
    /// </summary>
    private void UpdateDlgState(int state)
    {

        if (state == curState) return;
        if (curState != -1)
        {
            // For example, curState 3 and state 1 clears Select for 3, sets it for 1, and stores
            // 1.
            DlgStateMgr.Instance.SetDlgState(DlgStateMgr.enumWinType.Select, curState, false);
        }
        DlgStateMgr.Instance.SetDlgState(DlgStateMgr.enumWinType.Select, state, true);
        curState = state;
    }
}
