/*
 * Runs a Unity practice panel that shows the player's name, age title, countdown to the next
 * phase, a fatigue bar and six stat rows, opens sub-dialogs from its buttons and animates stat
 * gains. Awake binds the named controls through UICtrlPair, wires the click handlers, registers
 * unlock and jump callbacks and joins the player-data sync routine. SetData reads PlayerMgr's
 * profile and the current PhaseInfo, then fills every widget; PhaseInfo.mode picks whether the
 * rows show ZiZhi values or the stats they feed, and whether the cyclic bar runs. Profile change
 * listeners are attached only while OnPracticeSelected receives true and are removed on false or
 * in OnDestroy, which also stops the gain animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using ProjectS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour that must sit on an object carrying a UICtrlPair, because Awake fetches every
/// control from it by name and dereferences the results without null checks.
/// </summary>
public class DlgPractice : MonoBehaviour
{
    /// <summary>
    /// The six stat rows share one layout: children named Tip, icon, Now, cycle and Image, which
    /// SetProp and GrowAnim look up with Find.
    /// </summary>
    private Transform tfQiXueZiZhi;
    private Transform tfGongJiZiZhi;
    private Transform tfFangYuZiZhi;
    private Transform tfBingQiZiZhi;
    private Transform tfWaiGongZiZhi;
    private Transform tfNeiGongZiZhi;
    /// <summary>
    /// Its Outline component is switched off when GrowAnim finishes.
    /// </summary>
    private Transform tfProp;

    private Slider sdFatigue;
    private Slider sdRunning;
    private Image imgFatigueBg;
    private Image imgDrawing;

    private Text txtName;
    private Text txtPhase;
    private Text txtNextPhase;
    private Text txtFuncTip;

    private Button btnTask;
    private Button btnSign;
    private Button btnRanking;
    private Button btnNeiLi;
    private Button btnZhaoShi;
    private Button btnXinFa;
    private Button btnNotice;
    private Button btnCompose;
    private Button btnJingMai;
    private Button btnPlan;
    private Button btnInfo;
    private Button btnExpect;
    private Button btnLearn;

    /// <summary>
    /// Amount added to sdRunning on each interval tick, computed in SetPhase from the phase cycle
    /// time.
    /// </summary>
    private float speed;
    /// <summary>
    /// Seconds gathered since the last tick; any remainder past interval is carried over rather
    /// than dropped.
    /// </summary>
    private float timer;
    /// <summary>
    /// True only while the current phase has mode 1; otherwise Update returns at once.
    /// </summary>
    private bool running;
    private float interval = 0.1f;//刷新频率（秒）

    //初始化
    private void Awake()
    {
        // Every GetCtrlComponent key below must exist in the prefab's control pairs, because each
        // result is used immediately.
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        tfQiXueZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfQiXueZiZhi");
        // The six row transforms double as buttons, so clicking a row shows the tip for its
        // current bonus type.
        tfQiXueZiZhi.GetComponent<Button>().onClick.AddListener(OnQixueClick);
        tfGongJiZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfGongJiZiZhi");
        tfGongJiZiZhi.GetComponent<Button>().onClick.AddListener(OnGongjiClick);
        tfFangYuZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfFangYuZiZhi");
        tfFangYuZiZhi.GetComponent<Button>().onClick.AddListener(OnFangyuClick);
        tfBingQiZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfBingQiZiZhi");
        tfBingQiZiZhi.GetComponent<Button>().onClick.AddListener(OnBingqiClick);
        tfWaiGongZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfWaiGongZiZhi");
        tfWaiGongZiZhi.GetComponent<Button>().onClick.AddListener(OnWaigongClick);
        tfNeiGongZiZhi = ctrlPair.GetCtrlComponent<Transform>("tfNeiGongZiZhi");
        tfNeiGongZiZhi.GetComponent<Button>().onClick.AddListener(OnNeigongClick);
        tfProp = ctrlPair.GetCtrlComponent<Transform>("tfProp");

        sdFatigue = ctrlPair.GetCtrlComponent<Slider>("sdFatigue");
        imgFatigueBg = ctrlPair.GetCtrlComponent<Image>("imgFatigueBg");
        sdRunning = ctrlPair.GetCtrlComponent<Slider>("sdRunning");
        txtName = ctrlPair.GetCtrlComponent<Text>("txtName");
        txtPhase = ctrlPair.GetCtrlComponent<Text>("txtPhase");
        txtNextPhase = ctrlPair.GetCtrlComponent<Text>("txtNextPhase");
        imgDrawing = ctrlPair.GetCtrlComponent<Image>("imgDrawing");
        txtFuncTip = ctrlPair.GetCtrlComponent<Text>("txtFuncTip");

        btnSign = ctrlPair.GetCtrlComponent<Button>("btnSign");
        btnSign.onClick.AddListener(OnBtnSign);
        // The control named btnGift is stored in btnTask, and OnBtnGift is the handler it opens.
        btnTask = ctrlPair.GetCtrlComponent<Button>("btnGift");
        btnTask.onClick.AddListener(OnBtnGift);

        btnNeiLi = ctrlPair.GetCtrlComponent<Button>("btnNeiLi");
        btnNeiLi.onClick.AddListener(OnBtnNeiLi);
        btnZhaoShi = ctrlPair.GetCtrlComponent<Button>("btnZhaoShi");
        btnZhaoShi.onClick.AddListener(OnBtnZhaoShi);
        btnXinFa = ctrlPair.GetCtrlComponent<Button>("btnXinFa");
        btnXinFa.onClick.AddListener(OnBtnXinFa);
        btnNotice = ctrlPair.GetCtrlComponent<Button>("btnNotice");
        btnNotice.onClick.AddListener(OnBtnNotice);
        btnCompose = ctrlPair.GetCtrlComponent<Button>("btnCompose");
        btnCompose.onClick.AddListener(OnBtnCompose);
        btnRanking = ctrlPair.GetCtrlComponent<Button>("btnRanking");
        btnRanking.onClick.AddListener(OnBtnRanking);

        btnJingMai = ctrlPair.GetCtrlComponent<Button>("btnJingMai");
        btnJingMai.onClick.AddListener(OnBtnJingMai);

        btnInfo = ctrlPair.GetCtrlComponent<Button>("btnInfo");
        btnInfo.onClick.AddListener(OnBtnInfo);

        btnPlan = ctrlPair.GetCtrlComponent<Button>("btnPlan");
        btnPlan.onClick.AddListener(OnBtnPlan);
        btnExpect = ctrlPair.GetCtrlComponent<Button>("btnExpect");
        btnExpect.onClick.AddListener(OnBtnExpect);
        btnLearn = ctrlPair.GetCtrlComponent<Button>("btnLearn");
        btnLearn.onClick.AddListener(OnBtnLearn);

        GameObject goCycleTip = ctrlPair.GetCtrl("txtCycleTip");
        // Clicking the cycle caption shows a TipDlg anchored at the caption, with a localized
        // title and explanation text.
        EventTriggerListener.Get(goCycleTip).onPointerClick.AddListener(d =>{
            string tip = LanguageMgr.Instance.GetText("DLGPRACTICE_105", "蓝色进度条满时，会增加一次气血、攻击、防御、兵器、外功、内功属性。对应的资质越高，增加的属性值越多。");
            GameObject dlgTip = DlgMgr.Instance.ShowDlg("TipDlg");
            dlgTip.GetComponent<TipDlg>().SetData(LanguageMgr.Instance.GetText("DLGPRACTICE_108", "周期加成"), tip, goCycleTip.transform);
        });

        // Clicking the fatigue background shows a localized tip message through MsgBoxMgr.
        EventTriggerListener.Get(imgFatigueBg.gameObject).onPointerClick.AddListener(d =>{
            PlayerData player = PlayerMgr.Instance.Player;
            string cont = string.Empty;
            cont = LanguageMgr.Instance.GetText("DlgPractice_16", "");
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(cont);
        });
        // Clicking the next-phase text opens OnNextPhaseClick, which describes the phase after the
        // current one.
        EventTriggerListener.Get(txtNextPhase.gameObject).onPointerClick.AddListener(OnNextPhaseClick);
        RedPointMgr.Instance.Register("DlgPractice", transform);

        // The routine is keyed by this instance's id, and OnDestroy unregisters it with the same
        // key, so both calls must keep using GetInstanceID.
        IDirtyObject.RegisterSyncRoutine(0, GetInstanceID().ToString(), OnSyncPlayerData);
        // OnPracticeSelected is the only place that attaches the profile listeners, so the panel
        // refreshes live only after this listener fires with true.
        DlgStateMgr.Instance.AddListener(0, 3, OnPracticeSelected);

        // Has to run after every button field is assigned above, because it hides and locks them
        // and hooks their unlock callbacks.
        SetFuncActive();
        JumpRegister();

        // Loads the TargetBrief control as a child of this panel.
        DlgMgr.Instance.LoadDlg("Ctrl/TargetBrief", transform);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        // Uses the same instance-id key as the registration in Awake.
        IDirtyObject.UnregisterSyncRoutine(0, GetInstanceID().ToString());
        // Called by hand with false so the profile listeners are removed and the animation is
        // stopped before this object goes away, even if the panel was still selected.
        OnPracticeSelected(false);
        DlgStateMgr.Instance.RemoveListener(0, 3, OnPracticeSelected);
    }

    public void Update()
    {
        // While stopped, timer is not advanced, so a restart in SetPhase begins from a zeroed
        // timer.
        if (!running)
            return;
        timer += Time.deltaTime;
        // An if rather than a loop, so at most one step is applied per frame even when a long
        // frame spans several intervals; the excess stays in timer.
        if (timer >= interval)
        {
            // Subtracting keeps the fractional overshoot; with interval 0.1 and a frame that
            // pushes timer to 0.13, the next frame starts from 0.03.
            timer -= interval;
            sdRunning.value += speed;//这句是每次增加固定值
            // The bar snaps back to 0 once it reaches 100 instead of carrying the overshoot into
            // the next cycle.
            if (sdRunning.value >= 100f)
            {
                sdRunning.value = 0f;
            }
        }
    }

    //修炼资质
    public void SetData()
    {
        // Fills the whole panel from the current profile; OnPhaseChanged calls it again so that a
        // phase change redraws everything.
        txtName.text = ProjectS.Game.Player.Instance.NickName;

        // SetData relies on GetPhaseInfo returning a value for the current phase, since pinfo.mode
        // is read without a null check.
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        SetPhase();
        SetAge();
        // Mode 0 shows the six ZiZhi values with their raw growth rates; any other mode shows the
        // six stats with the growth derived from ZiZhi.
        if (pinfo.mode == 0)
        {
            SetZiZhiList();
        }
        else
        {
            SetPropList();
        }

        SetFatigue();

        // Refreshes the red points registered for this panel in Awake, then rechecks the notice
        // button separately.
        RedPointMgr.Instance.Perform("DlgPractice");
        CheckNewNotice();
    }

    //修为资质改变
    public void GrowProp(Swift.Lib.Dbase db)
    {
        // Runs the gain animation as a coroutine on this object; OnPracticeSelected(false) stops
        // it through StopAllCoroutines.
        StartCoroutine(GrowAnim(db));
    }

    private void SetFuncActive()
    {
        SetFunctionTip();

        // Every function button except Plan, Expect, Info, Learn and JingMai starts hidden; each
        // is shown only by its own unlock callback below.
        btnNeiLi.gameObject.SetActive(false);
        btnZhaoShi.gameObject.SetActive(false);
        btnNotice.gameObject.SetActive(false);
        btnTask.gameObject.SetActive(false);
        btnXinFa.gameObject.SetActive(false);
        btnSign.gameObject.SetActive(false);
        btnRanking.gameObject.SetActive(false);
        btnCompose.gameObject.SetActive(false);
        // NeiLi is locked here as well as hidden, and OnNeiliUnlock reverses both.
        DlgHelper.LockBtn(btnNeiLi);
        // The Plan function arrow stays on until OnBtnPlan marks id 307 as known.
        if (!SystemUnlockMgr.Instance.CheckKnown(307))
            SystemUnlockMgr.Instance.ShowFuncArrow(307);

        // Plan and Expect go through FuncActivateMgr instead of the unlock chain, both under id 0.
        FuncActivateMgr.Instance.RegisterFunc(btnPlan.gameObject, 0);
        FuncActivateMgr.Instance.RegisterFunc(btnExpect.gameObject, 0);

        // Each id is paired with the callback that shows its button; the callbacks form a chain in
        // which each one locks the next button if that function is not yet active.
        SystemUnlockMgr.Instance.RegisterFunc(301, OnNeiliUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(302, OnWugongUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(309, OnComposeUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(308, OnNoticeUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(305, OnTaskUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(304, OnSignUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(310, OnRankingUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(303, OnXinfaUnlock);
    }

    /// <summary>
    /// Shows and unlocks NeiLi, then locks ZhaoShi when function 302 is not active so that it
    /// appears locked until OnWugongUnlock runs.
    /// </summary>
    private void OnNeiliUnlock()
    {
        btnNeiLi.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnNeiLi);
        // Passing false asks CheckFuncActive for a silent check, the same form CheckNewNotice
        // uses, while the button handlers pass true.
        if (!FuncActivateMgr.Instance.CheckFuncActive(302, false))
            DlgHelper.LockBtn(btnZhaoShi);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Next link in the chain: shows ZhaoShi and locks Compose until function 309 is active.
    /// </summary>
    private void OnWugongUnlock()
    {
        btnZhaoShi.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnZhaoShi);
        if (!FuncActivateMgr.Instance.CheckFuncActive(309, false))
            DlgHelper.LockBtn(btnCompose);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Shows Compose and locks Notice until function 308 is active.
    /// </summary>
    private void OnComposeUnlock()
    {
        btnCompose.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnCompose);
        if (!FuncActivateMgr.Instance.CheckFuncActive(308, false))
            DlgHelper.LockBtn(btnNotice);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Shows Notice and locks the btnGift button held in btnTask until function 305 is active.
    /// </summary>
    private void OnNoticeUnlock()
    {
        btnNotice.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnNotice);
        if (!FuncActivateMgr.Instance.CheckFuncActive(305, false))
            DlgHelper.LockBtn(btnTask);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Shows the btnGift button and locks Sign until function 304 is active.
    /// </summary>
    private void OnTaskUnlock()
    {
        btnTask.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnTask);
        if (!FuncActivateMgr.Instance.CheckFuncActive(304, false))
            DlgHelper.LockBtn(btnSign);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Shows Sign and locks Ranking until function 310 is active.
    /// </summary>
    private void OnSignUnlock()
    {
        btnSign.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnSign);
        if (!FuncActivateMgr.Instance.CheckFuncActive(310, false))
            DlgHelper.LockBtn(btnRanking);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Shows Ranking and locks XinFa until function 303 is active.
    /// </summary>
    private void OnRankingUnlock()
    {
        btnRanking.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnRanking);
        if (!FuncActivateMgr.Instance.CheckFuncActive(303, false))
            DlgHelper.LockBtn(btnXinFa);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    /// <summary>
    /// Last link in the chain, so it only shows and unlocks XinFa and refreshes the red points.
    /// </summary>
    private void OnXinfaUnlock()
    {
        btnXinFa.gameObject.SetActive(true);
        DlgHelper.UnlockBtn(btnXinFa);
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    //设置修炼进度
    private void SetPhase()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // Only mode 1 runs the cycle bar; every other mode clears it and stops Update from
        // advancing it.
        if (pinfo.mode == 1)
        {
            timer = 0;
            // Per-tick step chosen so that 10 ticks a second fill 100 in cycle_time seconds; with
            // cycle_time 20, speed is 100 / 20 / 10 = 0.5, and 200 ticks of 0.1 s reach 100.
            speed = 100f / pinfo.cycle_time / 10f;

            // Converts the time since LastAgeRefreshTime, treated as milliseconds, into elapsed
            // 0.1 s ticks; 5000 ms gives 5000 / 1000 / 0.1 = 50 ticks.
            float ratio = (Swift.TimeUtil.GetTime() - player.Profile.LastAgeRefreshTime) / 1000f / 0.1f;//已过百分比
            // Resumes the bar where the server-side cycle stands; 50 ticks at speed 0.5 put the
            // bar at 25.
            sdRunning.value = ratio * speed;

            running = true;
        }
        else
        {
            sdRunning.value = 0f;
            running = false;
        }
    }

    //设置年阶
    private void SetAge()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // The title and drawing come from the age table keyed by the player's age, not from the
        // phase.
        AgeTitleInfo age = ConfigHelper.GetAgeInfo(player.Profile.Age);
        txtPhase.text = age.title;
        imgDrawing.sprite = IconMgr.GetDrawing(age.drawing.ToString());

        // A null result for the next phase means there is none, and the countdown text is cleared.
        PhaseInfo pinfoNext = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase + 1);
        if (pinfoNext != null)
        {
            // Years left before the next phase starts; with start_age 18 and age 15 that is 3, so
            // the text counts in years.
            int age1 = pinfoNext.start_age - player.Profile.Age;
            // With one year or less to go the countdown switches to cycles of the current phase,
            // so age 17 against start_age 18 falls through to the branch below.
            if (age1 > 1)
            {
                string cycle = string.Format(LanguageMgr.Instance.GetText("DLGPRACTICE_374", "年"));
                txtNextPhase.text = string.Format(LanguageMgr.Instance.GetText("DLGPRACTICE_243", "距离下一阶段 <color=#FFF773FF>{0}</color> 剩余{1}{2}"), pinfoNext.name, age1, cycle);
            }
            else
            {
                // Cycles left in the current year; with cycles_per_year 4 and AgeCycle 1 the text
                // shows 3 followed by the phase's cycle_name.
                int age2 = pinfo.cycles_per_year - player.Profile.AgeCycle;
                txtNextPhase.text = string.Format(LanguageMgr.Instance.GetText("DLGPRACTICE_245", "距离下一阶段 <color=#FFF773FF>{0}</color> 剩余{1}{2}"), pinfoNext.name, age2, pinfo.cycle_name);
            }
        }
        else
        {
            txtNextPhase.text = string.Empty;
        }
    }

    //设置精力
    private void SetFatigue()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        // The cap is the phase limit plus the profile's extra allowance; a limit of 100 with 20
        // extra gives 120.
        int max = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase).fatigue_limit + player.Profile.FatigueLimitAdd;
        // Fill fraction clamped to 1, so fatigue above the cap still shows a full bar; 80 of 120
        // gives about 0.667.
        sdFatigue.value = Math.Min(player.Profile.Fatigue * 1.0f / max, 1.0f);
        // The fill turns red once fatigue reaches the cap, and goes back to white below it.
        if (player.Profile.Fatigue >= max)
            sdFatigue.fillRect.GetComponent<Image>().color = Color.red;
        else
            sdFatigue.fillRect.GetComponent<Image>().color = Color.white;
        // The progressTxt child under the slider shows the raw values, for example "80 / 120".
        sdFatigue.transform.Find("progressTxt").GetComponent<Text>().text = string.Format("{0} / {1}", player.Profile.Fatigue, max);
    }

    //以修炼资质列表
    private void SetZiZhiList()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // Growth indexes 0 to 5 of growthrates follow the row order, and bonus types 101 to 106
        // pick the row icons; OnQixueClick and its siblings use the same numbers for their tips.
        SetProp(tfQiXueZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_270", "气血资质"), player.Profile.QiXueZiZhi, pinfo.growthrates[0], pinfo.cycle_name, 101);
        SetProp(tfGongJiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_271", "攻击资质"), player.Profile.GongJiZiZhi, pinfo.growthrates[1], pinfo.cycle_name, 102);
        SetProp(tfFangYuZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_272", "防御资质"), player.Profile.FangYuZiZhi, pinfo.growthrates[2], pinfo.cycle_name, 103);
        SetProp(tfBingQiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_273", "兵器资质"), player.Profile.BingQiZiZhi, pinfo.growthrates[3], pinfo.cycle_name, 104);
        SetProp(tfWaiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_274", "外功资质"), player.Profile.WaiGongZiZhi, pinfo.growthrates[4], pinfo.cycle_name, 105);
        SetProp(tfNeiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_275", "内功资质"), player.Profile.NeiGongZiZhi, pinfo.growthrates[5], pinfo.cycle_name, 106);
    }

    //以修为列表显示
    private void SetPropList()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // Per-cycle growth is the base rate plus the rounded ZiZhi share; with base 5, ZiZhi 30
        // and rate 0.5 the row shows +20. Math.Round rounds halves to even, so a share of 12.5
        // becomes 12.
        SetProp(tfQiXueZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_289", "气血"), player.Profile.QiXue, pinfo.growthrates[0] + (int)Math.Round(player.Profile.QiXueZiZhi * pinfo.convertrates[0]), pinfo.cycle_name, 111);
        SetProp(tfGongJiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_290", "攻击"), player.Profile.GongJi, pinfo.growthrates[1] + (int)Math.Round(player.Profile.GongJiZiZhi * pinfo.convertrates[1]), pinfo.cycle_name, 112);
        SetProp(tfFangYuZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_291", "防御"), player.Profile.FangYu, pinfo.growthrates[2] + (int)Math.Round(player.Profile.FangYuZiZhi * pinfo.convertrates[2]), pinfo.cycle_name, 113);
        SetProp(tfBingQiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_292", "兵器"), player.Profile.BingQi, pinfo.growthrates[3] + (int)Math.Round(player.Profile.BingQiZiZhi * pinfo.convertrates[3]), pinfo.cycle_name, 114);
        SetProp(tfWaiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_293", "外功"), player.Profile.WaiGong, pinfo.growthrates[4] + (int)Math.Round(player.Profile.WaiGongZiZhi * pinfo.convertrates[4]), pinfo.cycle_name, 115);
        SetProp(tfNeiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_294", "内功"), player.Profile.NeiGong, pinfo.growthrates[5] + (int)Math.Round(player.Profile.NeiGongZiZhi * pinfo.convertrates[5]), pinfo.cycle_name, 116);
    }

    /// <summary>
    /// Writes one stat row: label, icon chosen from bonustype, current value and per-cycle growth
    /// text.
    /// </summary>
    private void SetProp(Transform ts, string tip, int cur, int grow, string cycle, int bonustype)
    {
        ts.Find("Tip").GetComponent<Text>().text = tip;
        ts.Find("icon").GetComponent<Image>().sprite = IconMgr.GetBonus(bonustype.ToString());
        // A negative value leaves the Now text as it was; the change handlers never pass one, but
        // the guard keeps an older number rather than showing a negative.
        if (cur >= 0)
        {
            ts.Find("Now").GetComponent<Text>().text = cur.ToString();
        }
        // The change handlers pass -1 here so that only the Now text is rewritten and the growth
        // text stays as SetData left it.
        if (grow >= 0)
        {
            // Growth is written as +grow/cycle, for example "+20/" followed by the cycle name.
            ts.Find("cycle").GetComponent<Text>().text = string.Format("+{0}/{1}", grow, cycle);
        }
    }

    //奇侠方法开放提示
    private void SetFunctionTip()
    {
        // Called from Awake and again whenever the cond field of GrowProfile changes while the
        // panel is selected.
        txtFuncTip.text = SystemUnlockMgr.Instance.GetFuncTip();
    }

    #region 跳转

    /// <summary>
    /// Lets other screens open the same sub-dialogs by id; each id maps to the handler the matching
    /// button uses, so the activation checks inside the handlers apply to jumps as well.
    /// </summary>
    private void JumpRegister()
    {
        JumpMgr.Instance.Register(301, OnBtnNeiLi);
        JumpMgr.Instance.Register(302, OnBtnZhaoShi);
        JumpMgr.Instance.Register(303, OnBtnXinFa);
        JumpMgr.Instance.Register(304, OnBtnSign);
        JumpMgr.Instance.Register(305, OnBtnGift);
        JumpMgr.Instance.Register(306, OnBtnExpect);
        JumpMgr.Instance.Register(307, OnBtnPlan);
        JumpMgr.Instance.Register(309, OnBtnCompose);
    }

    //打开内力界面
    private void OnBtnNeiLi()
    {
        // With true, CheckFuncActive is expected to handle the refusal itself, and the handler
        // just returns without opening anything.
        if (!FuncActivateMgr.Instance.CheckFuncActive(301, true))
            return;
        GameObject npc = DlgMgr.Instance.ShowDlg("NeiliDlg");
        npc.GetComponent<NeiliDlg>().SetData();
        // The red point for this function is cleared whenever its dialog is opened.
        RedPointMgr.Instance.HideRedPoint(301);
        // The first opening marks the function as known and calls ShowFuncArrow; the same pattern
        // repeats in the other function handlers.
        if (!SystemUnlockMgr.Instance.CheckKnown(301))
        {
            SystemUnlockMgr.Instance.SetKnown(301);
            SystemUnlockMgr.Instance.ShowFuncArrow(301);
        }
    }

    //打开招式
    private void OnBtnZhaoShi()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(302, true))
            return;
        // ShowDlg may return null here, and SetData is then skipped.
        GameObject dlg = DlgMgr.Instance.ShowDlg("SkillTree");
        if (dlg != null)
            dlg.GetComponent<SkillTreeDlg>().SetData();
        if (!SystemUnlockMgr.Instance.CheckKnown(302))
        {
            SystemUnlockMgr.Instance.SetKnown(302);
            SystemUnlockMgr.Instance.ShowFuncArrow(302);
        }
    }

    //打开心法
    private void OnBtnXinFa()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(303, true))
            return;
        GameObject dlg = DlgMgr.Instance.ShowDlg("GongfaListDlg");
        if (dlg != null)
            dlg.GetComponent<GongfaListDlg>().SetData();
        // Besides hiding the red point, it stamps the GongfaDlg_Daily time through RedPointHelper.
        RedPointMgr.Instance.HideRedPoint(303);
        // The stamp is stored under the GongfaDlg_Daily key.
        RedPointHelper.Instance.SetTime("GongfaDlg_Daily");
        if (!SystemUnlockMgr.Instance.CheckKnown(303))
        {
            SystemUnlockMgr.Instance.SetKnown(303);
            SystemUnlockMgr.Instance.ShowFuncArrow(303);
        }
    }

    private void OnBtnJingMai()
    {
    }

    //打开心得
    private void OnBtnInfo()
    {
        // Opens the rule dialog on rule set 10.
        GameObject dlg = DlgMgr.Instance.ShowDlg("RuleDlg");
        dlg.GetComponent<RuleDlg>().SetData(10);
    }

    //打开阶段计划
    private void OnBtnPlan()
    {
        // Unlike the chained functions, Plan has no activation gate; it only does the first-open
        // bookkeeping before showing PlanDlg.
        if (!SystemUnlockMgr.Instance.CheckKnown(307))
        {
            SystemUnlockMgr.Instance.SetKnown(307);
            SystemUnlockMgr.Instance.ShowFuncArrow(307);
        }
        GameObject dlg = DlgMgr.Instance.ShowDlg("PlanDlg");
        if (dlg != null)
            dlg.GetComponent<PlanDlg>().SetData(false);
        // Refreshes red point 307 after the dialog opens.
        RedPointMgr.Instance.Perform(307);
    }

    //打开目标
    private void OnBtnExpect()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("ExpectDlg");
        if (dlg != null)
            dlg.GetComponent<ExpectDlg>().SetData();
        // Expect and Learn track their first opening through RedPointHelper keys instead of
        // SystemUnlockMgr, then both refresh red point 3.
        if (!RedPointHelper.Instance.CheckKnown("expectKnown"))
            RedPointHelper.Instance.SetKnown("expectKnown");
        RedPointMgr.Instance.Perform(3);
    }

    //打开修学
    private void OnBtnLearn()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("CourseLearnDlg");
        if (dlg != null)
            dlg.GetComponent<CourseLearnDlg>().SetData();
        if (!RedPointHelper.Instance.CheckKnown("learnKnown"))
            RedPointHelper.Instance.SetKnown("learnKnown");
        RedPointMgr.Instance.Perform(3);
    }

    //打开高阶突破
    private void OnBtnCompose()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(309, true))
            return;
        // The component is fetched from the ShowDlg result directly, and SetData is called with
        // two nulls.
        ItemRankUpDlg dlg = DlgMgr.Instance.ShowDlg("ItemRankUpDlg").GetComponent<ItemRankUpDlg>();
        if (dlg != null)
            dlg.SetData(null, null);
        if (!SystemUnlockMgr.Instance.CheckKnown(309))
        {
            SystemUnlockMgr.Instance.SetKnown(309);
            SystemUnlockMgr.Instance.ShowFuncArrow(309);
        }
    }

    private void OnBtnRanking()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(310, true))
            return;
        RankingDlg dlg = DlgMgr.Instance.ShowDlg("RankingDlg").GetComponent<RankingDlg>();
        if (dlg != null)
            dlg.SetData(0);
        // Ranking records its first opening both under the rankingKnown key and under function id
        // 310.
        if (!RedPointHelper.Instance.CheckKnown("rankingKnown"))
            RedPointHelper.Instance.SetKnown("rankingKnown");
        if (!SystemUnlockMgr.Instance.CheckKnown(310))
        {
            SystemUnlockMgr.Instance.SetKnown(310);
            SystemUnlockMgr.Instance.ShowFuncArrow(310);
        }
    }

    private void ShowPhaseHint()
    {
    }

    //签到奖励
    private void OnBtnSign()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(304, true))
            return;
        // SetData is called on the SignDlg without a null check on the shown dialog.
        GameObject npc = DlgMgr.Instance.ShowDlg("SignDlg");
        npc.GetComponent<SignDlg>().SetData();
        RedPointMgr.Instance.HideRedPoint(304);
        if (!SystemUnlockMgr.Instance.CheckKnown(304))
        {
            SystemUnlockMgr.Instance.SetKnown(304);
            SystemUnlockMgr.Instance.ShowFuncArrow(304);
        }
    }

    //奖励之门
    private void OnBtnGift()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(305, true))
            return;
        // The btnGift button opens TaskDlg, and its function id is 305.
        GameObject npc = DlgMgr.Instance.ShowDlg("TaskDlg");
        if (npc != null)
            npc.GetComponent<TaskDlg>().SetData();
        RedPointMgr.Instance.HideRedPoint(305);
        if (!SystemUnlockMgr.Instance.CheckKnown(305))
        {
            SystemUnlockMgr.Instance.SetKnown(305);
            SystemUnlockMgr.Instance.ShowFuncArrow(305);
        }
    }

    private void OnNextPhaseClick(PointerEventData data)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        // Looks up the phase after the current one; on the last phase there is none, so the click
        // does nothing.
        PhaseInfo info = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase + 1);
        if (info == null)
            return;
        // The tip title is the next phase's name in a localized format, and the body is that
        // phase's tip text.
        string title = string.Format(LanguageMgr.Instance.GetText("DLGPRACTICE_483", "{0}阶段"), info.name);
        string cont = info.tip;
        GameObject dlg = DlgMgr.Instance.ShowDlg("TipDlg");
        dlg.GetComponent<TipDlg>().SetData(title, cont, txtNextPhase.transform);
    }

    #endregion

    #region 公告检测

    //打开门派公告
    private void OnBtnNotice()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(308, true))
            return;
        // Asks the server to refresh notices first; the dialog opens only inside the response
        // callback.
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_UPDATE, null, (args) =>
        {
            // On success the list dialog opens; on failure the response description is shown in an
            // OK box and no dialog opens.
            if (Swift.Server.RpcResponseUtil.IsSuccessAll(args))
            {
                GameObject npc = DlgMgr.Instance.ShowDlg("NoticeListDlg");
                npc.GetComponent<NoticeListDlg>().SetData();
            }
            else
            {
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, Swift.Server.RpcResponseUtil.Desc(args));
            }
        });

        // The first-open bookkeeping runs right after the request is sent, without waiting for its
        // result.
        if (!SystemUnlockMgr.Instance.CheckKnown(308))
        {
            SystemUnlockMgr.Instance.SetKnown(308);
            SystemUnlockMgr.Instance.ShowFuncArrow(308);
        }
    }

    private void CheckNewNotice()
    {
        // While function 308 is inactive the method returns early, and the notice red point keeps
        // whatever state it had.
        if (!FuncActivateMgr.Instance.CheckFuncActive(308, false))
            return;
        PlayerData player = PlayerMgr.Instance.Player;
        // Deleted notices and notices whose condition group is not active for the player are
        // skipped.
        foreach (NoticeData ndata in player.Notice.Values)
        {
            if (ndata.isDelete)
                continue;
            if (!bnCommonHelper.IsCondGpActive(player, ndata.condition))
                continue;
            // The first unread notice that passes the filters shows the red point at offset (-8,
            // -8) and ends the scan.
            if (!ndata.isRead)
            {
                RedPointHelper.Instance.SetRedPointActive(btnNotice.transform, true, new Vector2(-8f, -8f));
                return;
            }
        }
        // Reached when no notice qualifies, including an empty collection, so the red point is
        // hidden.
        RedPointHelper.Instance.HideRedPoint(btnNotice.transform);
    }

    #endregion

    #region 协议通知相关

    //玩家数据同步
    private void OnSyncPlayerData(IDirtyObject d, Swift.Lib.Dbase db, Swift.Lib.Dbase dirtyFields)
    {
        // Sync events are ignored while the panel object is inactive; SetData runs CheckNewNotice
        // again when the panel is refreshed.
        if (!gameObject.activeSelf)
            return;
        // Only notice changes matter here; other dirty objects reach this panel through the
        // profile listeners.
        if (d is NoticeData)
        {
            CheckNewNotice();
        }
    }

    /// <summary>
    /// ZiZhi change handlers act only in mode 0, when the rows show ZiZhi; newval must be a boxed
    /// int because the cast unboxes it.
    /// </summary>
    private void OnqxzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            // Passes -1 as growth so that only the Now text changes.
            SetProp(tfQiXueZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_532", "气血资质"), (int)newval, -1, pinfo.cycle_name, 101);
        }
    }

    private void OngjzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            SetProp(tfGongJiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_538", "攻击资质"), (int)newval, -1, pinfo.cycle_name, 102);
        }
    }

    private void OnfyzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            SetProp(tfFangYuZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_544", "防御资质"), (int)newval, -1, pinfo.cycle_name, 103);
        }
    }

    private void OnbqzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            SetProp(tfBingQiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_550", "兵器资质"), (int)newval, -1, pinfo.cycle_name, 104);
        }
    }

    private void OnwgzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            SetProp(tfWaiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_556", "外功资质"), (int)newval, -1, pinfo.cycle_name, 105);
        }
    }

    private void OnngzzChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 0)
        {
            SetProp(tfNeiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_562", "内功资质"), (int)newval, -1, pinfo.cycle_name, 106);
        }
    }

    /// <summary>
    /// Stat change handlers act only in mode 1, when the rows show the stats themselves.
    /// </summary>
    private void OnqxChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfQiXueZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_569", "气血"), (int)newval, -1, pinfo.cycle_name, 111);
        }
    }

    private void OngjChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfGongJiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_575", "攻击"), (int)newval, -1, pinfo.cycle_name, 112);
        }
    }

    private void OnfyChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfFangYuZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_581", "防御"), (int)newval, -1, pinfo.cycle_name, 113);
        }
    }

    private void OnbqChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfBingQiZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_587", "兵器"), (int)newval, -1, pinfo.cycle_name, 114);
        }
    }

    private void OnwgChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfWaiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_593", "外功"), (int)newval, -1, pinfo.cycle_name, 115);
        }
    }

    private void OnngChanged(object oldval, object newval)
    {
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (pinfo.mode == 1)
        {
            SetProp(tfNeiGongZiZhi, LanguageMgr.Instance.GetText("DLGPRACTICE_599", "内功"), (int)newval, -1, pinfo.cycle_name, 116);
        }
    }

    /// <summary>
    /// Registered for both the fatigue and fglmta fields, since either one changes the bar or its
    /// cap.
    /// </summary>
    private void OnFatigueChanged(object oldval, object newval)
    {
        SetFatigue();
    }

    /// <summary>
    /// A phase change can switch mode, limits and countdown, so the whole panel is redrawn.
    /// </summary>
    private void OnPhaseChanged(object oldval, object newval)
    {
        SetData();
    }

    private void OnAgeChanged(object oldval, object newval)
    {
        SetAge();
    }

    /// <summary>
    /// The cycle count only feeds the countdown text, which exists only when there is a next phase.
    /// </summary>
    private void OnAgeCycleChanged(object oldval, object newval)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfoNext = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase + 1);
        if (pinfoNext != null)
        {
            SetAge();
        }
    }

    private void OnConditionChanged(object oldval, object newval)
    {
        SetFunctionTip();
    }

    #endregion

    /// <summary>
    /// Shows the name and description of the loot type anchored at the row; an unknown type shows
    /// nothing.
    /// </summary>
    private void ShowPropTip(Transform ts, int loottype)
    {
        LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(loottype);
        if (info == null)
            return;
        GameObject dlg = DlgMgr.Instance.ShowDlg("TipDlg");
        dlg.GetComponent<TipDlg>().SetData(info.name, info.desc, ts);
    }

    private void OnQixueClick()
    {
        // Picks the ZiZhi tip in mode 0 and the stat tip otherwise, matching the icon SetProp drew
        // for this row.
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 101 : 111;
        ShowPropTip(tfQiXueZiZhi, item);
    }

    private void OnGongjiClick()
    {
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 102 : 112;
        ShowPropTip(tfGongJiZiZhi, item);
    }

    private void OnFangyuClick()
    {
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 103 : 113;
        ShowPropTip(tfFangYuZiZhi, item);
    }

    private void OnBingqiClick()
    {
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 104 : 114;
        ShowPropTip(tfBingQiZiZhi, item);
    }

    private void OnWaigongClick()
    {
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 105 : 115;
        ShowPropTip(tfWaiGongZiZhi, item);
    }

    private void OnNeigongClick()
    {
        int item = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase).mode == 0 ? 106 : 116;
        ShowPropTip(tfNeiGongZiZhi, item);
    }

    /// <summary>
    /// Animates a batch of gains: the Now text counts up from before-gain to current values while
    /// each row's fill image loops.
    /// </summary>
    private IEnumerator GrowAnim(Swift.Lib.Dbase db)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
        // The profile already holds the post-gain values, and these are the targets the count-up
        // stops at.
        int nowQx = player.Profile.QiXue;
        int nowGj = player.Profile.GongJi;
        int nowFy = player.Profile.FangYu;
        int nowBq = player.Profile.BingQi;
        int nowWg = player.Profile.WaiGong;
        int nowNg = player.Profile.NeiGong;
        // Read but not used in the rest of the animation.
        int neili = db.QueryInt("neili");

        // Gains for this batch, read from the db keys below; they appear in the tip and set the
        // starting point of the count-up.
        int qx = db.QueryInt("qixue");
        int gj = db.QueryInt("gj");
        int fy = db.QueryInt("fy");
        int bq = db.QueryInt("bq");
        int wg = db.QueryInt("wg");
        int ng = db.QueryInt("ng");

        // Per-frame count-up step, using the same growth formula as SetPropList, so each frame
        // advances by one cycle's growth.
        int qxzz = pinfo.growthrates[0] + (int)Math.Round(player.Profile.QiXueZiZhi * pinfo.convertrates[0]);
        int gjzz = pinfo.growthrates[1] + (int)Math.Round(player.Profile.GongJiZiZhi * pinfo.convertrates[1]);
        int fyzz = pinfo.growthrates[2] + (int)Math.Round(player.Profile.FangYuZiZhi * pinfo.convertrates[2]);
        int bqzz = pinfo.growthrates[3] + (int)Math.Round(player.Profile.BingQiZiZhi * pinfo.convertrates[3]);
        int wgzz = pinfo.growthrates[4] + (int)Math.Round(player.Profile.WaiGongZiZhi * pinfo.convertrates[4]);
        int ngzz = pinfo.growthrates[5] + (int)Math.Round(player.Profile.NeiGongZiZhi * pinfo.convertrates[5]);

        // Fill speed divisor; with a growth of 30, the GongJi fill moves by 30 / 300 = 0.1 per
        // frame, while the QiXue fill is also divided by 10.
        float time = 300;
        float spQx = qxzz / (10 * time);
        float spGj = gjzz / time;
        float spFy = fyzz / time;
        float spBq = bqzz / time;
        float spWg = wgzz / time;
        float spNg = ngzz / time;

        // Builds one tip with a coloured line per stat, "label+gain", before the count-up starts.
        StringBuilder sb = new StringBuilder();
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>\n", LanguageMgr.Instance.GetText("DLGPRACTICE_289", ""), qx));
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>\n", LanguageMgr.Instance.GetText("DLGPRACTICE_290", ""), gj));
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>\n", LanguageMgr.Instance.GetText("DLGPRACTICE_291", ""), fy));
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>\n", LanguageMgr.Instance.GetText("DLGPRACTICE_292", ""), bq));
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>\n", LanguageMgr.Instance.GetText("DLGPRACTICE_293", ""), wg));
        sb.Append(string.Format("<color=#95EAC0>{0}+{1}</color>", LanguageMgr.Instance.GetText("DLGPRACTICE_294", ""), ng));
        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(sb.ToString());

        // Starting values are the targets minus the gains; with QiXue 500 and a gain of 60 the row
        // starts at 440.
        qx = nowQx - qx;
        gj = nowGj - gj;
        fy = nowFy - fy;
        bq = nowBq - bq;
        wg = nowWg - wg;
        ng = nowNg - ng;
        // Runs until every row reaches its target; a row with zero gain starts at its target, and
        // if all gains are zero the loop is skipped.
        while (qx < nowQx || gj < nowGj || fy < nowFy || bq < nowBq || wg < nowWg || ng < nowNg)
        {
            // Each row steps by its growth and clamps to the target; with step 20, 440 goes to
            // 460, 480 and then 500, ending that row after three frames.
            qx = (qx + qxzz < nowQx) ? qx + qxzz : nowQx;
            gj = (gj + gjzz < nowGj) ? gj + gjzz : nowGj;
            fy = (fy + fyzz < nowFy) ? fy + fyzz : nowFy;
            bq = (bq + bqzz < nowBq) ? bq + bqzz : nowBq;
            wg = (wg + wgzz < nowWg) ? wg + wgzz : nowWg;
            ng = (ng + ngzz < nowNg) ? ng + ngzz : nowNg;
            tfQiXueZiZhi.Find("Now").GetComponent<Text>().text = qx.ToString();
            tfGongJiZiZhi.Find("Now").GetComponent<Text>().text = gj.ToString();
            tfFangYuZiZhi.Find("Now").GetComponent<Text>().text = fy.ToString();
            tfBingQiZiZhi.Find("Now").GetComponent<Text>().text = bq.ToString();
            tfWaiGongZiZhi.Find("Now").GetComponent<Text>().text = wg.ToString();
            tfNeiGongZiZhi.Find("Now").GetComponent<Text>().text = ng.ToString();

            Image img = tfQiXueZiZhi.Find("Image").GetComponent<Image>();
            // The fill wraps past 1 by keeping the overflow; 0.95 plus 0.1 becomes 0.05 instead of
            // saturating.
            img.fillAmount = (img.fillAmount + spQx >= 1f) ? (img.fillAmount - 1 + spQx) : (img.fillAmount + spQx);
            img = tfGongJiZiZhi.Find("Image").GetComponent<Image>();
            img.fillAmount = (img.fillAmount + spGj >= 1f) ? (img.fillAmount - 1 + spGj) : (img.fillAmount + spGj);
            img = tfFangYuZiZhi.Find("Image").GetComponent<Image>();
            img.fillAmount = (img.fillAmount + spFy >= 1f) ? (img.fillAmount - 1 + spFy) : (img.fillAmount + spFy);
            img = tfBingQiZiZhi.Find("Image").GetComponent<Image>();
            img.fillAmount = (img.fillAmount + spBq >= 1f) ? (img.fillAmount - 1 + spBq) : (img.fillAmount + spBq);
            img = tfWaiGongZiZhi.Find("Image").GetComponent<Image>();
            img.fillAmount = (img.fillAmount + spWg >= 1f) ? (img.fillAmount - 1 + spWg) : (img.fillAmount + spWg);
            img = tfNeiGongZiZhi.Find("Image").GetComponent<Image>();
            img.fillAmount = (img.fillAmount + spNg >= 1f) ? (img.fillAmount - 1 + spNg) : (img.fillAmount + spNg);
            // One step per frame, so the length of the count-up depends on frame rate, not on
            // elapsed time.
            yield return new WaitForEndOfFrame();
        }
        // After the count-up the outline on the stat block is turned off and every fill is
        // cleared.
        tfProp.GetComponent<Outline>().enabled = false;
        tfQiXueZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        tfGongJiZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        tfFangYuZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        tfBingQiZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        tfWaiGongZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        tfNeiGongZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
    }

    /// <summary>
    /// Attaches or detaches the profile listeners as the panel is selected or deselected;
    /// DlgStateMgr calls it, and OnDestroy calls it with false.
    /// </summary>
    private void OnPracticeSelected(bool isOn)
    {
        if (isOn)
        {
            PlayerMgr.Instance.Player.GrowProfile.AddListener("cond", OnConditionChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("fatigue", OnFatigueChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("fglmta", OnFatigueChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("phase", OnPhaseChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("age", OnAgeChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("agecyc", OnAgeCycleChanged);
            PhaseInfo pinfo = ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
            // The stat or ZiZhi listener set is chosen from the mode at selection time, to match
            // what the rows show.
            if (pinfo.mode == 1)
            {
                PlayerMgr.Instance.Player.Profile.AddListener("qx", OnqxChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("gj", OngjChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("fy", OnfyChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("bq", OnbqChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("wg", OnwgChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("ng", OnngChanged);
            }
            else
            {
                // Mode 0 rows show ZiZhi values, so only ZiZhi changes are followed.
                PlayerMgr.Instance.Player.Profile.AddListener("qxzz", OnqxzzChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("gjzz", OngjzzChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("fyzz", OnfyzzChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("bqzz", OnbqzzChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("wgzz", OnwgzzChanged);
                PlayerMgr.Instance.Player.Profile.AddListener("ngzz", OnngzzChanged);
            }
        }
        else
        {
            // Both listener sets are removed whatever the mode, so removal holds even if the phase
            // switched mode while the panel was selected.
            PlayerMgr.Instance.Player.Profile.RemoveListener("qxzz", OnqxzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("gjzz", OngjzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("fyzz", OnfyzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("bqzz", OnbqzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("wgzz", OnwgzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("ngzz", OnngzzChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("qx", OnqxChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("gj", OngjChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("fy", OnfyChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("bq", OnbqChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("wg", OnwgChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("ng", OnngChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("fatigue", OnFatigueChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("fglmta", OnFatigueChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("phase", OnPhaseChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("age", OnAgeChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("agecyc", OnAgeCycleChanged);
            PlayerMgr.Instance.Player.GrowProfile.RemoveListener("cond", OnConditionChanged);

            // Stops a running GrowAnim and clears the fills it may have left part way.
            StopAllCoroutines();
            tfQiXueZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
            tfGongJiZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
            tfFangYuZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
            tfBingQiZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
            tfWaiGongZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
            tfNeiGongZiZhi.Find("Image").GetComponent<Image>().fillAmount = 0f;
        }
    }
}
