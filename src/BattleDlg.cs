/*
 * Plays back a battle that arrives already resolved as a Dbase: it animates each recorded action,
 * writes a text log, and then shows a result dialog. SetData resets state and starts playback once
 * Start has run. BeginPlay sets up both camps, then either opens NeiliFightDlg or goes straight to
 * BeginFight. Each fight's rounds are cut into steps held in fightSteps. Every animation started
 * for a step takes a slot in curActCnt through CreateStepAction, and the next step is popped and
 * played by PlayStep only when all slots are returned. When the steps run out the next fight
 * begins, and after the last fight Finish clears state and shows the summary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Swift.Lib;
using Game;
using Game.Config;
using Swift;
using Swift.Server;
using UnityEngine.UI;
using DraroTia;
using DraroTia.Battle;


public class BattleDlg : MonoBehaviour
{
    /// <summary>
    /// Callback type for OnStepActionComplete; it receives the list of records that make up the
    /// next step.
    /// </summary>
    private delegate void StepAction(List<Dbase> dbLst);
    private CSwitchNode switchNode;
    /// <summary>
    /// Indexed by the camp number carried in the records: 1 is the left side and 2 the right; slot
    /// 0 is never filled.
    /// </summary>
    private CampCtrl[] camps = new CampCtrl[3];
    /// <summary>
    /// Queue of steps for the current fight; BuildFightSteps fills it and the callbacks from
    /// CreateStepAction consume it from the front.
    /// </summary>
    private LinkedList<List<Dbase>> fightSteps = new LinkedList<List<Dbase>>();

    private Text roundTxt;
    private Text tipTxt;
    private Text battleTxt;
    private Text ampTxt;
    private GameObject ampRedP;
    private GameObject skipRedP;
    private RectTransform modRT;
    private RectTransform battleRT;
    private Button btnSkip;

    private Dbase data = null;
    /// <summary>
    /// Index of the fight being played: -1 before the first one, and set to totalFight by Clear so
    /// that a pending switch callback does nothing.
    /// </summary>
    private int curFight = 0;
    private int totalFight = 0;
    /// <summary>
    /// Number of step animations still running; the next step starts only when this returns to
    /// zero.
    /// </summary>
    private int curActCnt = 0;
    private StepAction OnStepActionComplete;

    private int winCamp = 0;
    private int isNpcL = 0;
    private int isNpcR = 0;

    /// <summary>
    /// Playback speed multiplier, copied into Time.timeScale by SwitchAmp.
    /// </summary>
    private int amp = 1;
    private bool showAmp2 = true;
    private bool showAmp4 = true;
    private bool showSkip = false;
    private bool canSkip = false;

    /// <summary>
    /// Set in Start; SetData uses it to choose between playing at once and waiting in DelayPlay.
    /// </summary>
    private bool hasStart = false;

    private GameObject iconQiLeft;
    private GameObject iconQiRight;
    private ProgressItemCtrl goProgress;

    private void Awake()
    {
        var ctrlPair = GetComponent<UICtrlPair>();
        ampRedP = ctrlPair.GetCtrl("AmpRedP");
        skipRedP = ctrlPair.GetCtrl("SkipRedP");
        camps[1] = ctrlPair.GetCtrlComponent<CampCtrl>("CampL");
        camps[2] = ctrlPair.GetCtrlComponent<CampCtrl>("CampR");
        switchNode = ctrlPair.GetCtrlComponent<CSwitchNode>("SwitchNode");
        ampTxt = ctrlPair.GetCtrlComponent<Text>("AmpTxt");
        tipTxt = ctrlPair.GetCtrlComponent<Text>("TipTxt");
        roundTxt = ctrlPair.GetCtrlComponent<Text>("RoundTxt");
        iconQiLeft = ctrlPair.GetCtrl("iconLeft");
        iconQiRight = ctrlPair.GetCtrl("iconRight");

        // Both energy icons open the same tip dialog, anchored to whichever icon was clicked.
        EventTriggerListener.Get(iconQiLeft).onPointerClick.AddListener((PointerEventData d) => {
            DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(LanguageMgr.Instance.GetText("BATTLEDLG_66", "真气"), LanguageMgr.Instance.GetText("BATTLEDLG_66_1", "1格真气为100点。格数上限由首技能所需的施放真气决定。"), iconQiLeft.transform);
        });
        EventTriggerListener.Get(iconQiRight).onPointerClick.AddListener((PointerEventData d) => {
            DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(LanguageMgr.Instance.GetText("BATTLEDLG_74", "真气"), LanguageMgr.Instance.GetText("BATTLEDLG_74_1", "1格真气为100点。格数上限由首技能所需的施放真气决定。"), iconQiRight.transform);
        });
        
        EventTriggerListener.Get(roundTxt.gameObject).onPointerClick.AddListener((PointerEventData d)=> { 
               SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage( LanguageMgr.Instance.GetText("BATTLEDLG_80", "30回合内未能击杀敌人，则战斗失败") );
                });
        battleTxt = ctrlPair.GetCtrlComponent<Text>("BattleTxt");
        battleRT = battleTxt.GetComponent<RectTransform>();
        modRT = ctrlPair.GetCtrlComponent<RectTransform>("Mod");
        var btnAmp = ctrlPair.GetCtrlComponent<Button>("AmpBtn");
        btnAmp.onClick.AddListener(() =>
        {
            // The button does nothing unless the check for function 1015 passes.
            if (!FuncActivateMgr.Instance.CheckFuncActive(1015, true)) return;
            // A press marks the 2x red point as known, and also the 4x one once the main stage
            // reaches GlobalConst.SpeedUp4AmpStage; ShowRedPoint then updates the dot.
            if (!RedPointHelper.Instance.CheckKnown("Amp2"))
                RedPointHelper.Instance.SetKnown("Amp2");
            if (PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.SpeedUp4AmpStage)
            {
                if (!RedPointHelper.Instance.CheckKnown("Amp4"))
                    RedPointHelper.Instance.SetKnown("Amp4");
            }
            ShowRedPoint();
            // Doubling wraps back to 1 inside SwitchAmp, so presses cycle 1, 2, 4 when function
            // 1016 is active, otherwise 1, 2.
            SwitchAmp(amp << 1);
        });

        btnSkip = ctrlPair.GetCtrlComponent<Button>("SkipBtn");
        btnSkip.onClick.AddListener(() =>
        {
            if (!FuncActivateMgr.Instance.CheckFuncActive(1018, true)) return;
            // canSkip comes from the battle's forbid_jump flag, set in SetAmp.
            if (!canSkip)
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("BATTLEDLG_131", "当前战斗不可跳过!"));
                return;
            }
            if (!RedPointHelper.Instance.CheckKnown("Skip"))
                RedPointHelper.Instance.SetKnown("Skip");
            ShowRedPoint();
            // Skipping ends playback at once through Finish, which still shows the result.
            Finish();
        });
        // The skip button stays locked until the unlock manager reports function 1018.
        SetFuncActive();
    }

    void OnEnable()
    {
    }


    private void Start()
    {
        hasStart = true;
    }


    public void SetData(Dbase args)
    {
        // Clear runs before anything else, so a reused dialog drops the previous battle's steps,
        // callbacks and log before the new data is read.
        this.data = args;
        Clear();
        if (hasStart)
            BeginPlay();
        else
            StartCoroutine(DelayPlay());
        // The progress bar is set up at once, even when playback itself waits for Start.
        ShowProgress();
    }

    void SetFuncActive()
    {
        DlgHelper.LockBtn(btnSkip);

        SystemUnlockMgr.Instance.RegisterFunc(1018, () =>
        {
            DlgHelper.UnlockBtn(btnSkip);
        });
    }

    /// <summary>
    /// Waits frame by frame until Start has run, then starts playback.
    /// </summary>
    IEnumerator DelayPlay()
    {
        while (!hasStart)
            yield return 0;
        BeginPlay();
    }

    private void BeginPlay()
    {
        SetAmp();
        ShowRedPoint();
        // Set to -1 so that the first increment in BeginFight lands on fight 0.
        curFight = -1;
        totalFight = data.QueryInt("fcnt");
        isNpcL = data.QueryInt("l_isnpc");
        var leftHeros = data.QueryDbaseList("lhero");
        isNpcR = data.QueryInt("r_isnpc");
        var rightHeros = data.QueryDbaseList("rhero");
        // Only the first hero of each side decides the rates, through the position of its level_id
        // in the neili level list.
        NeiliInfo neiliInfo1 = ConfigMgr.Instance.GetNeiliInfo(leftHeros[0].QueryInt("nlid"));
        NeiliInfo neiliInfo2 = ConfigMgr.Instance.GetNeiliInfo(rightHeros[0].QueryInt("nlid"));
        int index1 = ConfigHelper.GetNeiliLevelLst().IndexOf(neiliInfo1.level_id);
        int index2 = ConfigHelper.GetNeiliLevelLst().IndexOf(neiliInfo2.level_id);

        // A side gets 1 unless it is below the other; one place below gives 0.6 and two or more
        // give 0.4. Example: index1 3, index2 5 gives rate1 0.4 and rate2 1.
        float rate1 = index1 - index2 >= 0 ? 1f : index2 - index1 >= 2 ? 0.4f : 0.6f;
        float rate2 = index2 - index1 >= 0 ? 1f : index1 - index2 >= 2 ? 0.4f : 0.6f;

        camps[1].InitHero(leftHeros, isNpcL == 1, 1, rate1);
        camps[2].InitHero(rightHeros, isNpcR == 1, 2, rate2);

        // When an "nl" entry exists, fights begin only after NeiliFightDlg calls BeginFight back;
        // the log for that entry is appended at once.
        if (data.ContainsKey("nl"))
        {
            BeginNeiliFight(leftHeros, rightHeros); // 进入内力校验
            AppendMod(BattleMoD.ParseNeili(data.QueryList<Dbase>("nl")));
        }
        else
            BeginFight();
    }

    private void InitHeros()
    {

    }

    private void SetAmp()
    {
        showAmp2 = FuncActivateMgr.Instance.CheckFuncActive(1015, false);
        showAmp4 = FuncActivateMgr.Instance.CheckFuncActive(1016, false);
        showSkip = FuncActivateMgr.Instance.CheckFuncActive(1018, false);
        // forbid_jump 0 allows skipping; the ban mark shows only when skipping is unlocked but
        // this battle forbids it.
        canSkip = data.QueryInt("forbid_jump") == 0;
        btnSkip.transform.Find("ban").gameObject.SetActive(showSkip && !canSkip);
        if (!showAmp2)
            SwitchAmp(1);
        else
        {
            // PlayerPrefs.GetInt returns 0 for a key never saved, and that is mapped to 1x.
            int val = PlayerPrefs.GetInt("batAmp");
            val = val == 0 ? 1 : val;
            SwitchAmp(val);
        }

        // The tip names the first of functions 1015, 1016 and 1018 still inactive, and stays empty
        // when all are active.
        string tip = "";
        if (!showAmp2)
            tip = SystemUnlockMgr.Instance.GetFuncTip(1015);
        else if (!showAmp4)
            tip = SystemUnlockMgr.Instance.GetFuncTip(1016);
        else if (!showSkip)
            tip = SystemUnlockMgr.Instance.GetFuncTip(1018);
        tipTxt.text = tip;
    }


    void ShowRedPoint()
    {
        // A dot shows for a feature only while it is active and not yet marked known.
        ampRedP.SetActive((showAmp2 && !RedPointHelper.Instance.CheckKnown("Amp2") || showAmp4 && !RedPointHelper.Instance.CheckKnown("Amp4")));
        skipRedP.SetActive(showSkip && !RedPointHelper.Instance.CheckKnown("Skip"));
    }

    private void BeginNeiliFight(List<Dbase> heroDbL, List<Dbase> heroDbR)
    {
        int cid = data.QueryInt("cid");
        int staId = data.QueryInt("stageId");
        DlgMgr.Instance.ShowDlg("BattleNeiliDlg", DlgGroup.Middle, null).GetComponent<NeiliFightDlg>().SetData(
            heroDbL,
            heroDbR,
            BeginFight,
            cid,
            staId
        );
    }

    /// <summary>
    /// Also called back by NeiliFightDlg and by the last step of each fight. With fcnt 3, calls
    /// play fights 0, 1 and 2, and the fourth call ends the battle.
    /// </summary>
    private void BeginFight()
    {
        curFight++;
        if (curFight >= totalFight)
        {
            Finish();
            return;
        }
        SetFightHero(curFight);
        AppendMod(string.Format(LanguageMgr.Instance.GetText("BATTLEDLG_237", "第{0}场"), curFight + 1));
        ResetRound();
        // Steps are built and entry starts only after the switch transition; the guard drops the
        // callback if Clear has meanwhile moved curFight out of range.
        switchNode.DoSwitch(() =>
        {
            if (curFight < 0 || curFight >= totalFight) return;
            BuildFightSteps(curFight);
            Enter();
        }, curFight + 1);
    }

    private void SetFightHero(int index)
    {
        // Each fight is stored under "f" plus its index, for example "f0".
        Dbase ctrl = data.QueryDbase("f" + index);
        Dbase leftHeroDb = ctrl.QueryDbase("l_hero");
        Dbase rightHeroDb = ctrl.QueryDbase("r_hero");
        camps[1].SetData(leftHeroDb);
        camps[2].SetData(rightHeroDb);

        // Each hero record holds an "index" into its camp's HeroLst, which yields the hero id used
        // for the log.
        int leftHeroId = camps[1].HeroLst[leftHeroDb.QueryInt("index")];
        int rightHeroId = camps[2].HeroLst[rightHeroDb.QueryInt("index")];
        AppendMod(BattleMoD.BeginFight(leftHeroId, rightHeroId, isNpcR == 1));
    }

    /// <summary>
    /// Records of type 0 close a step, and the records gathered since the previous one become that
    /// step. Example: a round seq of attack, hurt, 0, skill, 0 gives steps [attack, hurt] and
    /// [skill].
    /// </summary>
    private void BuildFightSteps(int index)
    {
        fightSteps.Clear();
        List<Dbase> stepAcLst = new List<Dbase>();
        Dbase fightCtrlDb = data.QueryDbase("f" + index);
        winCamp = fightCtrlDb.QueryInt("win");
        int roundCnt = fightCtrlDb.QueryInt("rcnt");
        for (int i = 0; i < roundCnt; i++)
        {
            List<Dbase> roundLst = fightCtrlDb.QueryDbase("r" + i).QueryDbaseList("seq");
            for (int j = 0; j < roundLst.Count; j++)
            {
                Dbase db = roundLst[j];
                if (db.QueryInt("type") != 0)
                    stepAcLst.Add(db);
                else
                {
                    fightSteps.AddLast(new List<Dbase>(stepAcLst));
                    stepAcLst.Clear();
                }
            }
            // A type 100 marker is queued after each round, so it opens the first step of the next
            // round and drives SwitchRound.
            Dbase nextRoundDb = new Dbase();
            nextRoundDb.Add("type", 100);
            nextRoundDb.Add("round", i + 1);
            stepAcLst.Add(nextRoundDb);
        }
    }

    /// <summary>
    /// The counter rises when the action is created, not when it fires, so every animation of a
    /// step is counted before any can finish.
    /// </summary>
    private System.Action CreateStepAction()
    {
        curActCnt++;
        return () =>
        {
            // After Clear resets the counter to 0, callbacks from animations that were already
            // running do nothing.
            if (curActCnt <= 0) return;
            curActCnt--;
            if (curActCnt == 0)
            {
                // No steps left means the fight is over, so the next fight begins.
                if (fightSteps.Count == 0)
                    BeginFight();
                else
                {
                    List<Dbase> dbLst = fightSteps.First.Value;
                    fightSteps.RemoveFirst();
                    if (OnStepActionComplete != null)
                        OnStepActionComplete(dbLst);
                }
            }
        };
    }

    /// <summary>
    /// The two entrance animations gate the first step; the handler is read only when the counter
    /// reaches zero, so it is assigned after they start.
    /// </summary>
    private void Enter()
    {
        camps[1].HeroNode.DoEnter(CreateStepAction());
        camps[2].HeroNode.DoEnter(CreateStepAction());
        OnStepActionComplete = PlayStep;
    }

    /// <summary>
    /// Each handler takes one counter slot, so the step ends when all its animations finish; round
    /// markers take none, and unknown types are ignored.
    /// </summary>
    private void PlayStep(List<Dbase> dbLst)
    {
        // 战斗播报
        AppendMod(BattleMoD.ParseAction(dbLst));
        for (int i = 0; i < dbLst.Count; i++)
        {
            Dbase db = dbLst[i];
            int type = db.QueryInt("type");
            switch (type)
            {
                case 1: DoAttack(db); break;
                case 2: DoSkill(db); break;
                case 3: NewBuff(db); break;
                case 4: RemoveBuff(db); break;
                case 5: ClearBuff(db); break;
                case 6: DoBuffDmg(db); break;
                case 7: DoHeal(db); break;
                case 8: ChangeEnergy(db); break;
                case 9: GetHurt(db); break;
                case 100: SwitchRound(db); break;
            }
        }
    }

    private void DoAttack(Dbase args)
    {
        // "camp" selects the side that acts: 1 left, 2 right.
        int camp = args.QueryInt("camp");
        camps[camp].HeroNode.DoAttack(CreateStepAction());
    }

    private void DoSkill(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int skillId = args.QueryInt("skill");
        camps[camp].SkillNode.DoSkill(CreateStepAction(), skillId);
    }

    private void NewBuff(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int buffId = args.QueryInt("buff");
        int mul = args.QueryInt("mul");
        int time = args.QueryInt("time");
        camps[camp].BuffNode.AddBuff(CreateStepAction(), buffId, mul, time);
    }

    private void RemoveBuff(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int buffId = args.QueryInt("buff");
        camps[camp].BuffNode.RemoveBuff(CreateStepAction(), buffId);
    }

    private void ClearBuff(Dbase args)
    {
        int camp = args.QueryInt("camp");
        camps[camp].BuffNode.ClearBuff(CreateStepAction());

    }

    private void DoBuffDmg(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int dmg = args.QueryInt("dmg");
        // Buff damage arrives as a positive value and is negated into a life loss.
        camps[camp].LifeNode.ChangeLife(CreateStepAction(), -dmg);
    }

    private void DoHeal(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int heal = args.QueryInt("heal");
        camps[camp].HeroNode.DoHeal(CreateStepAction(), heal);
        // Only the heal animation takes a counter slot; the life change gets null, so the step
        // does not wait for it.
        camps[camp].LifeNode.ChangeLife(null, heal);
    }

    private void ChangeEnergy(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int val = args.QueryInt("val");
        camps[camp].EnergyNode.ChangeEnergy(CreateStepAction(), val);
    }

    private void GetHurt(Dbase args)
    {
        int camp = args.QueryInt("camp");
        int dmg = args.QueryInt("dmg");
        camps[camp].HeroNode.DoHurt(CreateStepAction(), dmg);
        // As with healing, the step waits only for the hurt animation, not for the delayed life
        // change.
        camps[camp].LifeNode.ChangeLifeDelay(null, -dmg);
    }

    private void SwitchRound(Dbase args)
    {
        // Every buff icon on both sides is told that the round changed.
        camps[1].BuffNode.UpdateBuff();
        camps[2].BuffNode.UpdateBuff();
        int round = args.QueryInt("round");
        // The marker's round is zero-based: the marker queued after round 0 holds 1 and shows as
        // round 2.
        roundTxt.text = string.Format(LanguageMgr.Instance.GetText("BATTLEDLG_433", "第{0}回合"), round + 1);
        AppendMod("<Color=#cefbde>" + BattleMoD.BeginRound(round) + "</color>");
    }

    private void ResetRound()
    {
        // Shows round 1 and logs round index 0 at the start of every fight.
        roundTxt.text = string.Format(LanguageMgr.Instance.GetText("BATTLEDLG_440", "第1回合"));
        AppendMod("<Color=#cefbde>" + BattleMoD.BeginRound(0) + "</color>");
    }

    private void AppendMod(string txt)
    {
        // The layout is rebuilt at once so that rect.height already includes the new line.
        battleTxt.text += (txt + "\n");
        LayoutRebuilder.ForceRebuildLayoutImmediate(battleRT);
        // When the log outgrows its frame, it is shifted up by the overflow so the latest line
        // stays visible. Example: text 500 high in a 300 frame gives y 200.
        if (battleRT.rect.height > modRT.rect.height)    // height 限高
        {
            float height = battleRT.rect.height - modRT.rect.height;
            battleRT.anchoredPosition = new Vector2(0, height);
        }
    }

    private void SwitchAmp(int val)
    {
        amp = val;
        // Without function 1016, 4 wraps to 1; with it, 8 wraps to 1. The result is saved for
        // later battles and applied to Time.timeScale.
        if (!FuncActivateMgr.Instance.CheckFuncActive(1016, false))
        {
            if (amp == 4)
                amp = 1;
        }
        else if (amp == 8)
            amp = 1;
        PlayerPrefs.SetInt("batAmp", amp);
        Time.timeScale = amp;
        ampTxt.text = string.Format("X{0}", amp);
    }

    private void Clear()
    {
        fightSteps.Clear();
        switchNode.Clear();
        camps[1].Clear();
        camps[2].Clear();
        // Speed returns to 1x here, so it is normal after a battle; BeginPlay restores the saved
        // speed through SetAmp.
        Time.timeScale = 1;
        curActCnt = 0;
        // Setting curFight to totalFight makes any pending switch callback in BeginFight return.
        curFight = totalFight;
        OnStepActionComplete = null;
        battleTxt.text = "";
        battleRT.anchoredPosition = Vector2.zero;
    }

    private void Finish()
    {
        Clear();
        // A pvp value other than 0 or 1 shows no summary, but the dialog is still hidden.
        if (data.QueryInt("pvp") == 0)    // PVE
            PVEFinish();
        else if (data.QueryInt("pvp") == 1)   // PVP
            PVPFinish();
        DlgMgr.Instance.HideDlg("CommonInfo/DlgSkillInfo");
        DlgMgr.Instance.HideDlg("TipDlg");
        gameObject.SetActive(false);
    }

    private void PVPFinish()
    {
        // An "r" value of 1 means the player won.
        bool isWin = (1 == data.QueryInt("r"));
        if (isWin)
        {
            Dbase _panelInfo = GetWinPanelInfo(data, null);
            DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle, null).GetComponent<SummaryDlg>().SetData(true, _panelInfo, null);
        }
        else
        {
            Dbase panelInfo = GetLosePanelInfo(data);
            DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle, null).GetComponent<SummaryDlg>().SetData(false, null, panelInfo);
        }
    }


    private void PVEFinish()
    {
        int stageId = data.QueryInt("stageId");
        int stageType = data.QueryInt("stageType");
        int cellType = data.QueryInt("type");
        int cellId = data.QueryInt("cid");
        bool isWin = (1 == data.QueryInt("r"));
        if (isWin)
        {
            Dbase info = new Dbase();
            info.Add("stage", stageId);
            info.Add("type", cellType);
            info.Add("cid", cellId);

            // A PVE win first asks the server with stage, type and cid; the summary is shown only
            // from the reply, using its bonusLst. On failure a tip shows and the dialog is hidden.
            GameSession.Instance.SendAsyn(MsgID.CMD_EXPLORE, info,
                (Dbase res) =>
                {
                    if (!RpcResponseUtil.IsSuccessAll(res))
                    {
                        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                        gameObject.SetActive(false);
                        return;
                    }

                    var bonusLst = res.QueryDbaseList("bonusLst");
                    Dbase _panelInfo = GetWinPanelInfo(data, bonusLst);
                    DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle, null).GetComponent<SummaryDlg>().SetData(true, _panelInfo, null);

                }, true, 4000L, false);
        }
        else
        {
            Dbase panelInfo = GetLosePanelInfo(data);
            DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle, null).GetComponent<SummaryDlg>().SetData(false, null, panelInfo);
        }
    }
    /// <summary>
    /// bonusLst is null for PVP wins and the server's list for PVE wins.
    /// </summary>
    private Dbase GetWinPanelInfo(Dbase data, List<Dbase> bonusLst)
    {
        Dbase panelInfo = new Dbase() {
        { "pvp", data.QueryInt("pvp") },
        { "stage", data.QueryInt("stageId") },
        { "type", data.QueryInt("type") },
        { "cid", data.QueryInt("cid") },
        { "bonusLst", bonusLst }
        };

        return panelInfo;

    }

    private Dbase GetLosePanelInfo(Dbase data)
    {
        Dbase panelInfo = new Dbase();
        panelInfo.Add("pvp", data.QueryInt("pvp"));
        panelInfo.Add("type", data.QueryInt("type"));
        panelInfo.Add("cid", data.QueryInt("cid"));
        panelInfo.Add("stage", data.QueryInt("stageId"));
        panelInfo.Add("npc", data.QueryDbaseList("rhero"));
        panelInfo.Add("isfr", data.QueryInt("isfr"));
        // The "nl" records are copied only when the data also holds "nlcamp".
        if (data.ContainsKey("nlcamp"))
        {
            panelInfo.Add("nl", data.QueryDbaseList("nl"));
            panelInfo.Add("nlcamp", data.QueryInt("nlcamp"));
        }
        return panelInfo;
    }

    private void ShowProgress()
    {
        int cid = data.QueryInt("cid");
        int stageId = data.QueryInt("stageId");
        int ispvp = data.QueryInt("pvp");
        if (goProgress == null)
            goProgress = DlgMgr.Instance.LoadDlg("Ctrl/ProgressItem", this.transform).GetComponent<ProgressItemCtrl>();
        // PVP battles hide the bar and skip the stage lookup.
        goProgress.gameObject.SetActive(ispvp == 0);
        if (ispvp == 1)
            return;
        List<int> stageIDList = ConfigHelper.GetCellLevels(cid);
        // The bar shows the stage's position among the stages of cell cid; IndexOf gives -1 if the
        // stage is not in that list.
        int idx = stageIDList.IndexOf(stageId);
        goProgress.SetData(stageIDList.Count, idx);
    }

}
