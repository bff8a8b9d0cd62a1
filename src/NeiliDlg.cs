/*
 * Drives the inner-power cultivation panel: it shows the current level, the experience progress
 * and the idle cycle bar, and it sends the take-drug, breathe, quick-breathe and break-out
 * requests to the game server. Awake wires controls and listeners, and OnDestroy removes the
 * experience listener and the sync routine again. SetData redraws everything, and every successful
 * server callback calls it again so the panel follows the new profile. Update runs two independent
 * timers: the looping cycle slider, and the hold-to-breathe ring, whose state is shared with
 * BeginTiaoxi and EndTiaoxi through Pressing, Txprogress and tiaoxiTimer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Config;
using Swift;
using Swift.Server;
using DraroTia;
using Ixvera.Gs;

public class NeiliDlg : MonoBehaviour
{
    #region Component Define
    private Text txtLevel;
    private Text txtSubLevel;
    private Slider sdExp;
    private Text txtExp;
    private Text txtPro;
    private Text txtEffciency;
    private Text txtNextTime;
    private Slider sdRunning;
    private Button btnInfo;
    private Button btnUpLevel;
    private Button btnUpSubLevel;
    private Button btnDrug;
    private Button btnBreathe;
    private Button btnChuanGong;
    private Button btnBack;
    private Button btnBreatheQuick;
    private Image imgBreathe;
    private Image imgTiaoxi;
    private Text txtTiaoxiPro;
    private Text txtCount;
    private Text txtBreatheCount;
    private Text txtBreatheTime;
    private Transform tfDrugList;
    private GameObject goDrugItem;
    private Text txtNoDrug;
    private GameObject goDrugPanel;
    private GameObject goTiaoxiPanel;
    #endregion
    
    /// <summary>
    /// Hold-to-breathe state: 0 is idle, 1 grows the ring while the button is held, and 2 shrinks
    /// it back after release until it returns to 0.
    /// </summary>
    private int Pressing;
    /// <summary>
    /// Time gathered toward the next ring step; the step length is tiaoxiInterval.
    /// </summary>
    private float tiaoxiTimer;
    private float tiaoxiInterval = 0.05f;
    /// <summary>
    /// Ring fill percentage shown in txtTiaoxiPro, kept within 0 to 100.
    /// </summary>
    private float Txprogress;
    private Color BeginColor = new Color(206f/255f, 251f/255f, 222f/255f);
    private Color EndColor = new Color(255f/255f, 105f/255f, 107f/255f);
    private Color CurColor;
    private float SizeDelta = 2;
    /// <summary>
    /// Percent added per ring step. With SizeDelta at 2, the ring grows from 60 to 120 in 30 steps,
    /// and 30 × 200/60 gives exactly 100%. At 0.05 s per step a full hold takes 1.5 s.
    /// </summary>
    private float ProgressDelta = 200f/60f;
    
    private float timer;
    /// <summary>
    /// Slider amount added every interval. SetCountDown recomputes it from the cycle length before
    /// the bar runs.
    /// </summary>
    private float speed = 3.333f;
    private float interval = 0.1f;
    /// <summary>
    /// True while the cycle slider is moving; it goes false once experience hits the full
    /// threshold.
    /// </summary>
    private bool running;
    /// <summary>
    /// Experience for one cycle, as set by the last ShowInfo call. The breathe callbacks divide by
    /// it to show a multiplier.
    /// </summary>
    private int expOnce;


    void Awake()
    {
        // Every control is looked up by its name in UICtrlPair, so renaming an object in the
        // prefab breaks the matching lookup here.
        UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
        txtLevel = ctrl.GetCtrlComponent<Text>("txtLevel");
        txtSubLevel = ctrl.GetCtrlComponent<Text>("txtSubLevel");
        sdExp = ctrl.GetCtrlComponent<Slider>("sdExp");
        txtExp = ctrl.GetCtrlComponent<Text>("txtExp");
        txtPro = ctrl.GetCtrlComponent<Text>("needTxt");
        txtEffciency = ctrl.GetCtrlComponent<Text>("txtEffciency");
        txtNextTime = ctrl.GetCtrlComponent<Text>("txtNextTime");
        sdRunning = ctrl.GetCtrlComponent<Slider>("sdRunning");
        goDrugPanel = ctrl.GetCtrl("goDrugPanel");
        goTiaoxiPanel = ctrl.GetCtrl("goTiaoxiPanel");

        btnInfo = ctrl.GetCtrlComponent<Button>("btnInfo");
        btnInfo.onClick.AddListener(OnBtnInfo);

        btnUpLevel = ctrl.GetCtrlComponent<Button>("btnUpLevel");
        btnUpLevel.onClick.AddListener(OnBtnUpLevel);

        btnUpSubLevel = ctrl.GetCtrlComponent<Button>("btnUpSubLevel");
        btnUpSubLevel.onClick.AddListener(OnBtnUpSubLevel);

        // The breathe button has no onClick handler; pointer down and up below drive the
        // hold-to-breathe ring instead.
        btnBreathe = ctrl.GetCtrlComponent<Button>("btnBreathe");

        btnChuanGong = ctrl.GetCtrlComponent<Button>("btnChuanGong");
        btnChuanGong.onClick.AddListener(OnBtnChuanGong);

        btnBack = ctrl.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);

        txtCount = ctrl.GetCtrlComponent<Text>("txtCount");
        EventTriggerListener.Get(txtCount.gameObject).onPointerClick.AddListener(delegate(PointerEventData d)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NEILIDLG_99", "每天早上8点或内力升阶重置服药次数"));
        });

        tfDrugList = ctrl.GetCtrlComponent<Transform>("tfDrugList");
        goDrugItem = ctrl.GetCtrl("goDrugItem");

        txtBreatheCount = ctrl.GetCtrlComponent<Text>("txtBreatheCnt");
        txtBreatheTime = ctrl.GetCtrlComponent<Text>("txtBreatheTime");

        imgBreathe = ctrl.GetCtrlComponent<Image>("imgBreathe");
        imgTiaoxi = ctrl.GetCtrlComponent<Image>("imgTiaoxi");
        txtTiaoxiPro = ctrl.GetCtrlComponent<Text>("txtTiaoxiPro");
        EventTriggerListener.Get(txtBreatheCount.gameObject).onPointerClick.AddListener(delegate(PointerEventData d)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NEILIDLG_111", "每天早上8点或内力升阶重置调息次数"));
        });

        txtNoDrug = ctrl.GetCtrlComponent<Text>("txtNoDrug");
        btnBreatheQuick = ctrl.GetCtrlComponent<Button>("btnBreathQuick");
        btnBreatheQuick.onClick.AddListener(OnBtnBreatheQuick);

        // Redraws the experience bar whenever the profile's nlexp changes. OnDestroy removes this
        // listener so the destroyed dialog is not called back.
        PlayerMgr.Instance.Player.Profile.AddListener("nlexp", OnExpChanged);


        // Pressing starts the ring from 60×60; releasing decides whether a breathe request is
        // sent.
        EventTriggerListener.Get(btnBreathe.gameObject).onPointerDown.AddListener(
            delegate(PointerEventData d)
            {
                BeginTiaoxi();
            });
        EventTriggerListener.Get(btnBreathe.gameObject).onPointerUp.AddListener(
            delegate(PointerEventData d)
            {
                EndTiaoxi();
            });
        
        RedPointMgr.Instance.Register("NeiliDlg", this.transform);
        
        EventTriggerListener.Get(txtNoDrug.gameObject).onPointerClick.AddListener(
            delegate (PointerEventData d)
            {
                JumpMgr.Instance.JumpTo("0&2", true);
            });
        
        // Registered under this instance's ID, and OnDestroy unregisters it with the same key.
        IDirtyObject.RegisterSyncRoutine(0, GetInstanceID().ToString(), OnSyncPlayerData);
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        IDirtyObject.UnregisterSyncRoutine(0, GetInstanceID().ToString());
        PlayerMgr.Instance.Player.Profile.RemoveListener("nlexp", OnExpChanged);
    }

    void OnEnable()
    {
        // The top bar follows the dialog's visibility, so hiding it through OnBtnBack also hides
        // the bar.
        EventSystemManager.Instance.Execute("ShowMainTopBar");
    }

    void OnDisable()
    {
        EventSystemManager.Instance.Execute("HideMainTopBar");
    }

    private void OnSyncPlayerData(IDirtyObject d, Swift.Lib.Dbase db, Swift.Lib.Dbase dirtyFields)
    {
        // Skips updates while the dialog is hidden; SetData redraws the full state when it is
        // shown again.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        if (d != null)
        {
            try
            {
                if (d is DraroTia.Stuff)
                {
                    // Re-queries the item by its index to read its type. If the query returns
                    // null, reading stInfo throws, and the catch below logs it.
                    DraroTia.Stuff st = (DraroTia.Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(((DataObject)d).Index);
                    // Only drug items affect this panel, so any other item change is ignored.
                    if (st.stInfo.type != ItemTypeDefine.Drug)
                    {
                        return;
                    }
                    // refresh drug
                    this.RefreshDrug();
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each interval (0.1 s) adds speed to the slider. Leftover time is kept by subtracting
        // rather than resetting, so frame jitter does not slow the bar.
        if (running)
        {
            timer += Time.deltaTime;
            if (timer >= interval)
            {
                timer -= interval;
                sdRunning.value += speed;
                // The wrap at 100 depends on the slider's range reaching 100. At the end of each
                // cycle the bar restarts, and it stops for good once experience reaches the full
                // threshold.
                if (sdRunning.value >= 100f)
                {
                    sdRunning.value = 0;

                    // check if to stop
                    NeiliInfo info = ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
                    // The same full test as SetCountDown and ShowInfo: stored experience of at
                    // least 100 times the level's exp value.
                    if (PlayerMgr.Instance.Player.Profile.NeiliExp >= info.exp * 100)
                    {
                        running = false;
                    }
                }
            }
        }


        if (Pressing == 1)
        {
            tiaoxiTimer += Time.deltaTime;
            if (tiaoxiTimer >= tiaoxiInterval)
            {
                tiaoxiTimer -= tiaoxiInterval;
                Vector2 sz = imgTiaoxi.rectTransform.sizeDelta;
                // At 120 the ring is complete. The return leaves Update and keeps the ring full
                // until the button is released.
                if (sz.x >= 120f)
                {
                    return;
                }
                sz.x += SizeDelta;
                sz.y += SizeDelta;
                imgTiaoxi.rectTransform.sizeDelta = sz;

                Txprogress += ProgressDelta;
                // Color.Lerp clamps its factor, so the colour stays at EndColor even before
                // Txprogress is clamped below.
                imgTiaoxi.color = Color.Lerp(BeginColor, EndColor, Txprogress / 100f);
                if (Txprogress > 100)
                {
                    Txprogress = 100f;
                }
                txtTiaoxiPro.text = string.Format("{0}%", System.Convert.ToInt32(Txprogress));
            }
        }
        else if(Pressing == 2)
        {
            tiaoxiTimer += Time.deltaTime;
            if (tiaoxiTimer >= tiaoxiInterval)
            {
                tiaoxiTimer -= tiaoxiInterval;
                Vector2 sz = imgTiaoxi.rectTransform.sizeDelta;
                // Once the ring is back at 60, the idle image returns and Pressing goes to 0,
                // which ends this branch.
                if (sz.x <= 60f)
                {
                    imgBreathe.gameObject.SetActive(true);
                    imgTiaoxi.gameObject.SetActive(false);
                    Pressing = 0;
                    return;
                }
                sz.x -= SizeDelta;
                sz.y -= SizeDelta;
                imgTiaoxi.rectTransform.sizeDelta = sz;

                Txprogress -= ProgressDelta;
                imgTiaoxi.color = Color.Lerp(BeginColor, EndColor, Txprogress / 100f);
                if (Txprogress < 0)
                {
                    Txprogress = 0;
                }
                txtTiaoxiPro.text = string.Format("{0}%", System.Convert.ToInt32(Txprogress));
            }
        }
    }

    /// <summary>
    /// Order matters: ShowInfo sets expOnce before anything else reads it, and SetFuncActivate
    /// hides the drug and breathe panels until their unlock callbacks show them again.
    /// </summary>
    public void SetData()
    {
        ShowInfo();
        ShowNeiliExp();
        ShowFuncInfo();
        SetCountDown();

        SetFuncActivate();
        RedPointMgr.Instance.Perform("NeiliDlg");
    }

    private void SetFuncActivate()
    {
        goDrugPanel.gameObject.SetActive(false);
        goTiaoxiPanel.gameObject.SetActive(false);

        // Each SetData call registers these callbacks again; the panels appear only when
        // SystemUnlockMgr invokes them.
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.DrugPanel, OnDrugUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(DlgID.TiaoXiPanel, OnTiaoxiUnlock);
    }

    private void OnDrugUnlock()
    {
        goDrugPanel.gameObject.SetActive(true);
    }

    private void OnTiaoxiUnlock()
    {
        goTiaoxiPanel.gameObject.SetActive(true);
    }

    private void SetCountDown()
    {
        NeiliInfo info = ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
        if (PlayerMgr.Instance.Player.Profile.NeiliExp >= info.exp * 100)
        {
            this.sdRunning.value = 0f;
            running = false;
            return;
        }
        timer = 0;
        // Spread over ten ticks per second, one cycle fills 100 in NeiLiCycle seconds. For a 30 s
        // cycle, speed is 100/30/10 ≈ 0.333, so 300 ticks of 0.1 s are needed.
        speed = 100f / GlobalConst.NeiLiCycle / 10f;
            
        // s is the number of 0.1 s ticks since LastNeiliTime, whose time unit is milliseconds. For
        // example, 12 s gives 120 ticks, and × 0.333 puts the bar at 40. More than a full cycle
        // pushes the value past 100, and Update wraps it on the next tick.
        float s = ((TimeUtil.GetTime() - PlayerMgr.Instance.Player.Profile.LastNeiliTime)/1000f) / 0.1f;
        this.sdRunning.value = s * speed;

        running = true;
    }

    private void ShowInfo()
    {
        int NeiliID = PlayerMgr.Instance.Player.Profile.NeiliID;
        Game.Config.NeiliInfo nlinfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(NeiliID);
        // The config uses the text "0" to mean there is no sub level name.
        if (nlinfo.sub_level_name.Equals("0"))
        {
            // no sub level, display level name
            this.txtLevel.text = nlinfo.level_name;
        }
        else
        {
            // display level name + sub level name
            this.txtLevel.text = string.Format("{0}{1}", nlinfo.level_name, nlinfo.sub_level_name);
        }

        if (nlinfo.sub_level_progress_name.Equals("0"))
        {
            // 1 progress per sublevel
            this.txtSubLevel.text = string.Empty;
        }
        else
        {
            // Shown as current progress name over the highest one for this ID, as reported by
            // ConfigHelper.
            this.txtSubLevel.text = string.Format("{0}/{1}", nlinfo.sub_level_progress_name, ConfigHelper.GetHighestProgressName(NeiliID));
        }

        // At the full threshold, speed is shown as 0 in red and expOnce keeps its earlier value.
        if (PlayerMgr.Instance.Player.Profile.NeiliExp >= nlinfo.exp * 100)
        {
            // 满级了不再增长
            txtEffciency.text = string.Format(LanguageMgr.Instance.GetText("NEILIDLG_253", "修炼速度：{0}/周天"), 0);
            txtEffciency.color = Color.red;
        }
        else
        {
            // The base experience per cycle plus the player's bonus, for example 40 + 10 = 50.
            this.expOnce = nlinfo.exp_cycle + PlayerMgr.Instance.Player.Profile.NeiliSpeedAdd;
            txtEffciency.text = string.Format(LanguageMgr.Instance.GetText("NEILIDLG_259", "修炼速度：{0}/周天"), expOnce);
            txtEffciency.color = Color.white;
        }
    }

    private void ShowNeiliExp()
    {
        int NeiliID = PlayerMgr.Instance.Player.Profile.NeiliID;
        Game.Config.NeiliInfo ninfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(NeiliID);
        
        // Fraction of this level's exp value. For example, 450 / 1000 gives 0.45 on the slider and
        // 45.0% in the text.
        float pro = ((float)PlayerMgr.Instance.Player.Profile.NeiliExp) / (float)ninfo.exp;
        this.sdExp.value = pro;
        pro *= 100f;
        txtExp.text = string.Format(LanguageMgr.Instance.GetText("NEILIDLG_271", "进度：{0:F1}%"), pro);
        this.txtPro.text = string.Format("{0} / {1}", PlayerMgr.Instance.Player.Profile.NeiliExp, ninfo.exp);

        // Both level-up buttons start hidden and are shown only at a full bar when a next config
        // entry exists.
        this.btnUpLevel.gameObject.SetActive(false);
        this.btnUpSubLevel.gameObject.SetActive(false);
        if (this.sdExp.value >= 1f)
        {
            // 显示升级/升阶按钮
            NeiliInfo next = Game.Config.ConfigHelper.GetNextNeili(NeiliID);
            if (next != null)
            {
                // Exactly one button appears: btnUpLevel when the next entry's level_id differs,
                // btnUpSubLevel when it is the same.
                this.btnUpLevel.gameObject.SetActive(next.level_id != ninfo.level_id);
                this.btnUpSubLevel.gameObject.SetActive(next.level_id == ninfo.level_id);
                // Only btnUpLevel's label changes with the next break type. Other break types keep
                // the prefab label.
                if (next.break_type == NeiliBreakType.big)
                {
                    string breakLevel = LanguageMgr.Instance.GetText("NeiliDlg_1", "升\n阶");
                    this.btnUpLevel.GetComponentInChildren<Text>().text = breakLevel;
                }
                else if (next.break_type == NeiliBreakType.small)
                {
                    string breakLevel = LanguageMgr.Instance.GetText("NeiliDlg_7", "升\n段");
                    this.btnUpLevel.GetComponentInChildren<Text>().text = breakLevel;
                }
            }
        }

        CountDownCtrl cdCtrl = txtNextTime.GetComponent<CountDownCtrl>();
        if (this.sdExp.value < 1f)
        {
            // 计算突破时间
            long sec = (ninfo.exp - PlayerMgr.Instance.Player.Profile.NeiliExp)/(ninfo.exp_cycle + PlayerMgr.Instance.Player.Profile.NeiliSpeedAdd);
            long t = TimeUtil.GetTime() + sec * GlobalConst.NeiLiCycle * 1000L;
            if (cdCtrl == null)
            {
                cdCtrl = this.txtNextTime.gameObject.AddComponent<CountDownCtrl>();
            }
            // Stops any earlier countdown before new data is set, because this runs on every
            // experience change.
            cdCtrl.Stop();
            cdCtrl.SetData(t, delegate(long tt)
            {
                this.txtNextTime.text = string.Format(LanguageMgr.Instance.GetText("NEILIDLG_295", "下次突破预计 {0}"), DlgHelper.GetTimeDesc(tt));
            }, delegate()
            {
                cdCtrl.Stop();
            });
        }
        else
        {
            this.txtNextTime.text = string.Empty;
            if (cdCtrl != null)
            {
                cdCtrl.Stop();
            }
        }
    }

    private void ShowFuncInfo()
    {
        PlayerData player = PlayerMgr.Instance.Player;

        int NeiliID = player.Profile.NeiliID;
        Game.Config.NeiliInfo ninfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(NeiliID);

        PlayerProfile prof = player.Profile;

        // drug
        this.RefreshDrug();

        // breathe
        this.txtBreatheCount.text = string.Format("({0}/{1})", prof.TiaoxiTimes,
            prof.TiaoxiTimesAdd + ninfo.breath_limit);
        // The count label on the breathe button shows only while breathes remain. Otherwise
        // txtBreatheTime takes its place with the reset countdown.
        this.btnBreathe.transform.Find("Text").gameObject.SetActive(prof.TiaoxiTimes > 0);
        this.txtBreatheTime.gameObject.SetActive(prof.TiaoxiTimes == 0);
        if (prof.TiaoxiTimes == 0)
        {
            long nextupdate = 0;
            // calculate time
            if (TimeUtil.GetHourOfDay(TimeUtil.GetTime()) >= 8)
            {
                nextupdate = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 86400000L + 28800000L;
            }
            else
            {
                nextupdate = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 28800000L;
            }
            CountDownCtrl cdCtrl = this.txtBreatheTime.GetComponent<CountDownCtrl>();
            if (cdCtrl == null)
            {
                cdCtrl = this.txtBreatheTime.gameObject.AddComponent<CountDownCtrl>();
            }
            cdCtrl.SetData(nextupdate, new System.Action<long>((t) => { this.txtBreatheTime.text = string.Format(DlgHelper.GetTimeDesc(t)); }), delegate()
            {
                cdCtrl.Stop();
            });
        }

        // The quick button needs breathes left and at least one of the item counted here. The next
        // line makes the normal breathe button its opposite, so exactly one of the two is visible.
        this.btnBreatheQuick.gameObject.SetActive(prof.TiaoxiTimes > 0 && PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(99999, true) > 0); // 拥有一气丹的才显示立即用完
        this.btnBreathe.gameObject.SetActive(!this.btnBreatheQuick.gameObject.activeSelf);
    }

    /// <summary>
    /// Comparator that orders by descending level_id, then by descending rank. For example, (level
    /// 3, rank 2), (1, 5) and (3, 4) sort to (3, 4), (3, 2), (1, 5).
    /// </summary>
    private int DrugListSort(Stuff a, Stuff b)
    {
        // 降序部分:1.作用等级 2.使用等级
        int retVal = b.stInfo.level_id.CompareTo(a.stInfo.level_id);
        if (retVal == 0)
        {
            retVal = b.stInfo.rank.CompareTo(a.stInfo.rank);
        }
        return retVal;
    }

    private void OnExpChanged(object oldval, object newval)
    {
        this.ShowNeiliExp();
    }

    private void OnDrugClick(Stuff st)
    {
        // Ignores missing or used-up items, so no request is sent for a drug the player has none
        // of.
        if (st == null || st.Count <= 0)
        {
            return;
        }

        Swift.Lib.Dbase payload = new Swift.Lib.Dbase();
        payload.Add("token", st.Token);
        // The server identifies the item by its token; the result arrives in OnDrugCallback.
        GameSession.Instance.SendAsyn((int)NetMsg.MSG_C2G.MSG_NEILI_TAKE, payload, OnDrugCallback, true);
    }

    private void OnDrugCallback(Swift.Lib.Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");
            if (exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("NEILIDLG_404", "内力+{0}"), exp));
            }
            // Redraws the whole panel, because taking a drug changes the experience, the remaining
            // drug count and the inventory.
            this.SetData();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
        }
    }

    private void RefreshDrug()
    {
        PlayerData player = PlayerMgr.Instance.Player;

        int NeiliID = player.Profile.NeiliID;
        Game.Config.NeiliInfo ninfo = ConfigMgr.Instance.GetNeiliInfo(NeiliID);

        PlayerProfile prof = player.Profile;
        // drug
        this.txtCount.text = string.Format(LanguageMgr.Instance.GetText("NEILIDLG_315", "今日剩余服用次数：{0}/{1}"), prof.DrugTimes, prof.DrugTimesAdd + ninfo.drug_limit);

        List<Stuff> appdrugs = new List<Stuff>();
        foreach (Stuff st in player.StuffMgr.Values)
        {
            // Drugs whose level_id is above the current inner-power level are left out of the
            // list.
            if (st.stInfo.type == ItemTypeDefine.Drug
                && st.stInfo.level_id <= ninfo.level_id)
            {
                appdrugs.Add(st);
            }
        }

        // The list is rebuilt from scratch on each refresh, so old entries never stay behind.
        GameObjectUtil.ClearChildren(this.tfDrugList);

        if (appdrugs.Count > 0)
        {
            this.txtNoDrug.gameObject.SetActive(false);
            appdrugs.Sort(DrugListSort);
            for (int i = 0; i < appdrugs.Count; ++i)
            {
                GameObject goItem = GameObjectUtil.CreateItem(this.goDrugItem, this.tfDrugList);
                // A null item from CreateItem is skipped, and the remaining drugs are still
                // listed.
                if (goItem != null)
                {
                    goItem.GetComponent<DrugItemDlg>().SetData(appdrugs[i], OnDrugClick);
                }
            }
        }
        else
        {
            this.txtNoDrug.gameObject.SetActive(true);
        }
    }

    private void OnBtnInfo()
    {
        DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle).GetComponent<RuleDlg>().SetData(RuleType.Neili);
    }

    private void OnBtnUpLevel()
    {
        // 升级时，若有消耗则先显示确认框
        int nextNeiliId = PlayerMgr.Instance.Player.Profile.NeiliID + 1;
        NeiliInfo info = Game.Config.ConfigMgr.Instance.GetNeiliInfo(nextNeiliId);
        // When there is a cost, the confirm dialog calls BreakOutConfirm. Without a cost, BreakOut
        // runs at once and the unused-count warnings are skipped.
        if (info.item_id > 0 && info.item_num > 0)
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("NeiliLevelUpConfirmDlg", DlgGroup.Middle);
            if (dlg != null)
            {
                dlg.GetComponent<NeiliLevelUpConfirmDlg>().SetData(PlayerMgr.Instance.Player.Profile.NeiliID, BreakOutConfirm);
            }
        }
        else
        {
            this.BreakOut();
        }
    }

    private void OnBtnUpSubLevel()
    {
        // 升段/升阶添加确认框,走同样的流程
        this.OnBtnUpLevel();
    }

    private void BreakOut()
    {
        // The _Lock variant is used with no payload; the server acts on the player's current
        // state.
        GameSession.Instance.SendAsyn_Lock((int)NetMsg.MSG_C2G.MSG_NEILI_BREAKOUT, null, this.BreakOutCallback);
    }

    private void BreakOutConfirm()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        int cur = player.Profile.NeiliID;
        NeiliInfo info = Game.Config.ConfigMgr.Instance.GetNeiliInfo(cur);
        NeiliInfo next = Game.Config.ConfigMgr.Instance.GetNeiliInfo(cur + 1);
        // Experience at the full threshold breaks out directly. Otherwise only the first matching
        // warning is shown, in order: breathes, drugs, shop restocks. Confirming any of them calls
        // BreakOut.
        if (player.Profile.NeiliExp >= info.exp * 100)
        {
            this.BreakOut();
        }
        else if (FuncActivateMgr.Instance.CheckFuncActive(DlgID.TiaoXiPanel, false) && 
                 (player.Profile.TiaoxiTimes > 0) && next.break_type != 0/* is not upgrade */)
        {
            MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("NEILIDLG_483", "提示"), LanguageMgr.Instance.GetText("NEILIDLG_484", "冥想次数尚未用完，是否继续？"), new System.Action(BreakOut));
        }
        else if (FuncActivateMgr.Instance.CheckFuncActive(DlgID.DrugPanel, false) && 
                (player.Profile.DrugTimes > 0) && next.break_type != 0/* is not upgrade */)
        {
            MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("NEILIDLG_483", "提示"), LanguageMgr.Instance.GetText("NEILIDLG_492", "服药次数尚未用完，是否继续？"), new System.Action(BreakOut));
        }
        else if (FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgMoney, false) &&
                 (player.Profile.MoneyShopRefreshTimes > 0) && next.break_type == NeiliBreakType.big)
        {
            MsgBoxMgr.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("NEILIDLG_483", "提示"), LanguageMgr.Instance.GetText("NEILIDLG_553", "商店进货次数尚未用完，是否继续？\n（内力升阶后重置商店进货次数）"), new System.Action(BreakOut),
                delegate ()
                {
                    JumpMgr.Instance.JumpTo("0&2", true);
                }, LanguageMgr.Instance.GetText("NEILIDLG_556", "前往商店"));
        }
        else
        {
            this.BreakOut();
        }
    }

    private void BreakOutCallback(Swift.Lib.Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            // 关闭弹框
            DlgMgr.Instance.HideDlg("NeiliLevelUpConfirmDlg");
            // 更新数据
            SetData();
            // 显示内力升阶提示
            DlgMgr.Instance.ShowDlg("NeiliLevelUpTip", DlgGroup.Middle).GetComponent<NeiliLevelUpTip>().SetData(PlayerMgr.Instance.Player.Profile.NeiliID);
            // 尝试更新升阶红点
            RedPointMgr.Instance.Perform(DlgID.DlgWugong);

            // Shows one guide step when the new inner-power ID is exactly 2.
            if (PlayerMgr.Instance.Player.Profile.NeiliID == 2)
            {
                DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle).GetComponent<GuideDlg>().SetData(9);
            }
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
        }
    }

    private void OnBtnBreathe()
    {
        GameSession.Instance.SendAsyn((int)NetMsg.MSG_C2G.MSG_NEILI_BREATH, null, OnBreatheCallback, true);
    }

    private void OnBreatheCallback(Swift.Lib.Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");
            // Turns the total gain into a multiplier. For example, 150 experience with expOnce at
            // 50 shows +50 × 3. When expOnce is 0, the division is skipped and 0 is shown.
            int times = expOnce > 0 ? exp / expOnce : 0;
            if (exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("NEILIDLG_479", "内力+{0}×<color=#ff696b>{1}</color>"), expOnce, times));
            }
            this.SetData();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
        }
    }

    private void OnBtnBreatheQuick()
    {
        GameSession.Instance.SendAsyn((int)NetMsg.MSG_C2G.MSG_NEILI_BREATHE_QUICK, null, OnBreatheQuickCallBack, true);
    }

    private void OnBreatheQuickCallBack(Swift.Lib.Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");
            int times = expOnce > 0 ? exp / expOnce : 0;
            if (exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("NEILIDLG_499", "内力+{0}×<color=#ff696b>{1}</color>"), expOnce, times));
            }
            this.SetData();
        }
        else
        {
            // Unlike the other calls, a failed quick breathe shows an OK message box rather than a
            // short tip.
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    private void OnBtnChuanGong()
    {
        MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NEILIDLG_509", "敬请期待"));
    }

    private void OnBtnBack()
    {
        // Only deactivates the dialog; OnDisable then hides the top bar.
        this.gameObject.SetActive(false);
    }

    private void OnBtnClosePlane()
    {
    }
    
    void BeginTiaoxi()
    {
        Pressing = 1;
        imgBreathe.gameObject.SetActive(false);
        imgTiaoxi.gameObject.SetActive(true);
        txtTiaoxiPro.text = string.Format("{0}%", 0);
        Txprogress = 0;
        // Restarts the ring at 60×60, the size at which the shrink phase ends.
        imgTiaoxi.rectTransform.sizeDelta = new Vector2(60f, 60f);
        tiaoxiTimer = 0f;
    }

    void EndTiaoxi()
    {
        Pressing = 2;
        // A breathe request is sent only if the ring had fully grown, meaning it was held for
        // about 1.5 s. A shorter press only shrinks the ring back.
        if (imgTiaoxi.rectTransform.sizeDelta.x >= 120f)
        {
            OnBtnBreathe();
        }

        CurColor = imgTiaoxi.color;
        tiaoxiTimer = 0f;
    }
}
