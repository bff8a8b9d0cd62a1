/*
 * Drives the stage-challenge screen: a window of five main-line stages around the player's current
 * stage, progress text for the chapter and for the whole line, a pulsing idle-reward box and
 * red-point hints. Awake looks up the controls, wires the buttons and creates the five stage
 * items, the box tween and a countdown. Each time the object is enabled, and on every
 * player-profile sync, ShowInfos rebuilds the view from the player's main stage. GetFiveStages
 * picks the stages, ShowProgress fills the progress texts, and RefreshBox restarts a one-minute
 * countdown that re-arms itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Swift;
using Game.Config;
using Swift.Lib;

public class ChallengeDlg : MonoBehaviour {
	// stage item object
	private GameObject stageItemOb;
	// stage item container
	private Transform stageContent;
	// box button
	private Button boxBtn;
	// box effect
	private TweenScale boxTs;
	// auto bat red point
	private GameObject autoRedP;
	// bat red point
	private GameObject batRedP;

    private CountDownCtrl cdCtrl;

    //礼包按钮
    private Button btnGift;

    //排行按钮
    private Button btnRank;

    //信息按钮
    private Button btnInfo;

    // Position
	private int diffX = 125;
	private int diffY = 215;

	// Show stage's count
	private int stageShowCnt = 5;

	// Cached item objs
	private StageItemCtrl[] stageCtrls;
	// Record show stages
	private int[] showStages;
	// <preid, id> dic for all.
	private Dictionary<int, int> allStageDic = new Dictionary<int, int>();
    private GameObject goAllPg;
    private GameObject goNowPg;

    private void Awake() {
		UICtrlPair ctrls = this.GetComponent<UICtrlPair>();
		stageItemOb = ctrls.GetCtrl("StageItem");
		stageContent = ctrls.GetCtrlComponent<Transform>("StageLst");
		autoRedP = ctrls.GetCtrl("AutoRedP");
		batRedP = ctrls.GetCtrl("BatRedP");

		// box open button
		boxBtn = ctrls.GetCtrlComponent<Button> ("BoxBtn");
		// The box opens the idle-reward dialog; RefreshBox only controls whether it pulses, not
		// whether it can be clicked.
		boxBtn.onClick.AddListener (() => {
			DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle);
		});

        //礼物
        btnGift = ctrls.GetCtrlComponent<Button>("btnGift");
        btnGift.onClick.AddListener(OnBtnGift);
        //排行
        btnRank = ctrls.GetCtrlComponent<Button>("btnRank");
        btnRank.onClick.AddListener(() => {
            // Ranking only shows a not-yet-open tip.
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("CHALLENGEDLG_49","暂未开放"));
        });

        //信息
        btnInfo = ctrls.GetCtrlComponent<Button>("InfoBtn");
        btnInfo.onClick.AddListener(OnBtnInfo);

        // Battle enters the stage after the current main stage, not the current one; if there is
        // no config for it, the player only gets a tip. In both cases the first-visit flag is set
        // once, the daily timer is reset, and the button's red point is hidden before daily red
        // points are re-evaluated.
        ctrls.GetCtrlComponent<Button>("BattleBtn").onClick.AddListener(() => {
            PlayerData player = PlayerMgr.Instance.Player;
            int nextMain = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);
            StageInfo info = ConfigMgr.Instance.GetStageInfo(nextMain);
            if (info == null) {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("CHALLENGEDLG_60","敬请期待后续章节"));
            } else {
                DlgHelper.EnterMainLevel(info, false);
            }
            if (!RedPointHelper.Instance.CheckKnown("ChallengeKnown")) {
                RedPointHelper.Instance.SetKnown("ChallengeKnown");
            }

            // 每日倒计时
            RedPointHelper.Instance.SetTime("ChallengeDaily");
            RedPointHelper.Instance.HideRedPoint(ctrls.GetCtrlComponent<Transform>("BattleBtn"));
            RedPointMgr.Instance.Perform(RedPointType.RPT_Daily);
        });

		// back button
		ctrls.GetCtrlComponent<Button> ("BackBtn").onClick.AddListener (() => {
			this.gameObject.SetActive(false);
		});

        //自动战斗
        ctrls.GetCtrlComponent<Button>("AutoBatBtn").onClick.AddListener(() => {
            // The auto-battle hint is marked as seen only once the player has reached
            // GlobalConst.AutoBatStage, but auto battle starts at any stage.
            if(PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.AutoBatStage && !RedPointHelper.Instance.CheckKnown("AutoBat")){
                RedPointHelper.Instance.SetKnown("AutoBat");
            }
            BattleAutoMgr.Instance.Begin();
        });

        // Cached objs
        showStages = new int[stageShowCnt];
		stageCtrls = new StageItemCtrl [stageShowCnt];

		// The five reusable stage items are created once here; ShowInfos only refills and
		// repositions them.
		for (int i = 0; i < 5; i++) {
			GameObject stageOb = GameObjectUtil.CreateItem (stageItemOb, stageContent);
			stageCtrls [i] = stageOb.GetComponent<StageItemCtrl>();
		}

		// Build Map
		foreach (KeyValuePair<int, StageInfo> info in ConfigMgr.Instance.GetStageInfos ()) {
			StageInfo st = info.Value as StageInfo;
			// Maps each stage's pre_id to its own id; if two stages share a pre_id, the one
			// enumerated later overwrites the earlier.
			allStageDic [st.pre_id] = info.Key;
		}

		// The box tween and the countdown are built here because RefreshBox, called from OnEnable
		// through ShowInfos, uses both. Registering red points under the class name lets ShowInfos
		// call Perform with the same key.
		BuildBoxEffect ();
       cdCtrl = this.gameObject.AddComponent<CountDownCtrl>();
        // 注册变化监听
        RedPointMgr.Instance.Register(this.GetType().Name, transform);

        goAllPg = ctrls.GetCtrl("goAllPg");
        goNowPg = ctrls.GetCtrl("goNowPg");
    }

	/// <summary>
	/// Registration is keyed by this instance's id so that OnDisable removes exactly this listener.
	/// ShowInfos runs at once because profile syncs are not received while the object is disabled.
	/// </summary>
	void OnEnable () {
		// Regist sync event
		IDirtyObject.RegisterSyncRoutine (SyncConst.PLAYER, GetInstanceID().ToString(), OnSyncPlayerData);
		ShowInfos ();
	}

	void OnDisable () {
		IDirtyObject.UnregisterSyncRoutine (SyncConst.PLAYER, GetInstanceID().ToString());
	}

	/// <summary>
	/// Only profile changes trigger a rebuild; other dirty objects on the player channel are
	/// ignored.
	/// </summary>
	void OnSyncPlayerData (IDirtyObject o, Dbase db, Dbase df) {
		if (o is PlayerProfile) {
			ShowInfos ();
		}
	}

	private void ShowInfos () {
        
        int half = stageShowCnt / 2;
		List<StageInfo> stages = GetFiveStages ();

        // 显示关卡信息 
        for (int i = 0; i < stageCtrls.Length; i++) {
			StageInfo sInfo = stages [i];
			stageCtrls [i].SetData (sInfo);

			// Items sit on a grid of diffX units: slot i is (i - 2) steps from centre on y, and
			// x_pos 2 is the centre column. For example, slot 0 with x_pos 3 goes to (125, -250),
			// and slot 4 with x_pos 1 goes to (-125, 250).
			Vector3 pos = new Vector3 ((sInfo.x_pos - 2) * diffX, (i - half) * diffX);
			stageCtrls [i].Trans.localPosition = pos;
		}

        //显示关卡进度信息
        ShowProgress();

        // 显示挂机宝箱倒计时
        RefreshBox ();

        // 显示小红点
        ShowRedPoint();
        // Re-evaluates the red points registered under this class name in Awake.
        RedPointMgr.Instance.Perform(this.GetType().Name);
    }

    private void ShowRedPoint()
    {
        var mainStage = PlayerMgr.Instance.Player.Profile.MainStage;
        // The auto-battle hint shows only when the required stage is reached,
        // IsLastStage(mainStage, 1) is false, and the hint has not yet been marked known.
        autoRedP.SetActive(mainStage >= GlobalConst.AutoBatStage && !ConfigHelper.IsLastStage(mainStage, 1) && !RedPointHelper.Instance.CheckKnown("AutoBat"));
        batRedP.SetActive(false);
    }

    private void BuildBoxEffect () {
		// Scales the box between normal size and 1.3 times over half a second, back and forth;
		// RefreshBox switches it on and off.
		boxTs = boxBtn.gameObject.AddComponent<TweenScale>();
		boxTs.from = Vector3.one;
		boxTs.to = new Vector3 (1.3f, 1.3f, 1.3f);
		boxTs.duration = 0.5f;
		boxTs.style = UITweener.Style.PingPong;
	}

	private void RefreshBox () {
        // Stops any running countdown and resets the tween to scale 1, disabled. Each refresh
        // therefore starts with no pulse until the timer callback turns it on.
        cdCtrl.Stop();
		boxTs.ResetToBeginning ();
		boxTs.transform.localScale = Vector3.one; ;
		boxTs.enabled = false;
        var player = PlayerMgr.Instance.Player;
        // Counts down one minute; times are in milliseconds, as the division by 1000 shows. The
        // callback takes the seconds since AFKLastGetTime, capped at GlobalConst.AfkMaxTime, and
        // starts the pulse once that exceeds 60. When the countdown ends, RefreshBox runs again
        // and starts a new one-minute cycle.
        cdCtrl.SetData(TimeUtil.GetTime()+60*1000 ,timer => 
        {
            var seconds = (TimeUtil.GetTime() - player.Profile.AFKLastGetTime) / 1000;
            if (seconds > GlobalConst.AfkMaxTime)   //大于最大离线时间则设置为最大值
            {
                seconds = GlobalConst.AfkMaxTime;
            }
            if (seconds > 60)
            {
                boxTs.enabled = true;
            }
        }, ()=> {
            RefreshBox();
        });
	}

	// Get Stages to show
	private List<StageInfo> GetFiveStages () {
		// Returns the stages to show in ascending chain order, at most stageShowCnt of them.
		// Stages link backwards through pre_id and forwards through GetMainNextStage, where 0
		// means there is no next stage.
		List<StageInfo> list = new List<StageInfo> ();

		int half = stageShowCnt / 2;
		int mainStage = PlayerMgr.Instance.Player.Profile.MainStage;

		// preId points for head
        int headPreId = mainStage;
        // 往前找 half 个，找不到则说明需要往后取
        for (int i = 0; i < half; i++) {
			// Each pass looks up mainStage itself, so headPreId ends as the main stage's pre_id,
			// or stays mainStage when that stage has no config.
			StageInfo info = ConfigMgr.Instance.GetStageInfo (mainStage);
			if (info == null) {
				// Cannt get stageinfo, 			
				// So Head is the tail, Get Nexts, from last 
				break;
			} else {
				// Record pre_id for Head
				headPreId = info.pre_id;
			}
		}

		int head = 0;
		int before = mainStage;
		// Counts up to half + 1 = 3 stages after the main stage; before ends on the last stage
		// reached.
		while (head <= half) {
			int after = ConfigMgr.Instance.GetMainNextStage(before);
			if (after == 0) {
				break;
			} else {
				head++;
				before = after;
			}
		}

		// Fewer than three stages follow, so the window is anchored at the end of the chain by
		// walking five steps back through pre_id and then reversing. With chain 6,7,8,9,10 and
		// main stage 9: head is 1 and before is 10, giving 10,9,8,7,6, shown as 6 to 10.
		if (head <= half) {
			// Head is stage id, reverse
			head = 0;
			while (head < stageShowCnt) {
				head++;
				StageInfo info = ConfigMgr.Instance.GetStageInfo (before);
				if (info != null) {
					list.Add (info);
					before = info.pre_id;
				}
			}
			list.Reverse ();
		} else {
			// Head is Preid, normal
			int temp = 0;

            if (headPreId == 0)
            {
                // fix the condition:  in 1 2 3 4 5  cur is 0
                headPreId = ConfigMgr.Instance.GetMainNextStage(headPreId);
            }
			// Walks five steps forward from headPreId, with 0 first replaced by whatever
			// GetMainNextStage returns for 0. With chain 4 to 8 and main stage 5 (pre_id 4), the
			// window is 4 to 8. Ids without config are skipped, so fewer than five stages may come
			// back.
			while (temp < stageShowCnt) {
				temp++;
				StageInfo info = ConfigMgr.Instance.GetStageInfo (headPreId);
				if (info != null) {
					list.Add (info);
				}
				headPreId = ConfigMgr.Instance.GetMainNextStage(headPreId);
			}
		}

        return list;
	}

    /// <summary>
    /// 礼包
    /// </summary>
    private void OnBtnGift()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle);
        // TaskDlg is filled only if ShowDlg returned an object.
        if (go != null)
        {
            TaskDlg cs = go.GetComponent<TaskDlg>();
            cs.SetData();
        }
    }

    /// <summary>
    /// 信息
    /// </summary>
    private void OnBtnInfo()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg cs = go.GetComponent<RuleDlg>();
        cs.SetData(11,new int[]{});
    }


    //显示关卡进度
    void ShowProgress()
    {
        var player = PlayerMgr.Instance.Player;
        var cfg = ConfigMgr.Instance.GetStageInfo(player.Profile.MainStage);
        // With no config for the current main stage, both progress panels are hidden and no text
        // is computed.
        if (cfg == null)
        {
            goAllPg.SetActive(false);
            goNowPg.SetActive(false);
            return;
        }
        goAllPg.SetActive(true);
        goNowPg.SetActive(true);

        var curJie = cfg.chapter;
        var allJie = ConfigHelper.GetChapterNum();
        var curGuan = cfg.sequence;
        var allGuan = ConfigHelper.GetSequenceNum(curJie);

        // Overall progress is the stage's position across all chapters divided by the total stage
        // count. Chapter progress is its sequence divided by the chapter's stage count, so
        // sequence 3 of 12 shows 3/12 and 25.00%.
        var p = (float)ConfigHelper.GetNowSequence(curJie, curGuan) / (float)ConfigHelper.GetAllSequenceNum(); 
        var p2 = (float)curGuan / (float)allGuan;
        goAllPg.transform.Find("Pro").GetComponent<Text>().text = string.Format("{0}/{1}章",curJie, allJie);
        goAllPg.transform.Find("Per").GetComponent<Text>().text = string.Format("{0:F2}%", p*100f);

        goNowPg.transform.Find("Tip").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("CHALLENGEDLG_297", "本章进度:"));
        goNowPg.transform.Find("Pro").GetComponent<Text>().text = string.Format("{0}/{1}关", curGuan, allGuan);
        goNowPg.transform.Find("Per").GetComponent<Text>().text = string.Format("{0:F2}%", p2 * 100f);
    }

    
}
