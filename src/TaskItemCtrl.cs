/*
 * Drives one row of a task list. Awake finds the child controls through UICtrlPair and wires the
 * three buttons. SetData stores the task id, state and receive callback, then ShowInfo reads the
 * task config to fill in the name, state and reward icons. SetState redraws only the state part.
 * State 0 shows progress from the player's statistics and either a not-complete button or a go
 * button, state 1 shows the receive button, and state 2 hides every button. A receive click hands
 * the row back to the caller, who can read TaskID and RewardList from it.
 */
using Game;
using Game.Config;
using Swift;
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskItemCtrl : MonoBehaviour
{
    private Text txtName = null;
    private Slider sdExp = null;
    private Text txtProgress = null;

    private Button btnInComplete = null;
    private Button btnReceive = null;
    private Transform tfRewardList = null;
    private Button btnGo = null;

    private int taskid = 0;
    /// <summary>
    /// Holds one of the codes 0, 1 or 2 that ShowState handles; any other value leaves the controls
    /// as they were.
    /// </summary>
    private int state = 0;
    private int routeId = 0;    //路线ID
    /// <summary>
    /// Set by SetData and invoked with a null-conditional call, so a row without a callback ignores
    /// receive clicks.
    /// </summary>
    private System.Action<TaskItemCtrl> OnReceive;
    /// <summary>
    /// Created in Awake, so Awake must run before SetData; ShowReward fills it and RewardList
    /// exposes it.
    /// </summary>
    private List<Dbase> lstBonus;

    public int TaskID { get { return taskid; } }
    public List<Dbase> RewardList { get { return lstBonus; } }

    void Awake()
    {
        var ctrl_pair = GetComponent<UICtrlPair>();
        txtName = ctrl_pair.GetCtrlComponent<Text>("taskname");
        sdExp = ctrl_pair.GetCtrlComponent<Slider>("exp");
        txtProgress = ctrl_pair.GetCtrlComponent<Text>("txtprogress");
        btnInComplete = ctrl_pair.GetCtrlComponent<Button>("btnincomplete");
        btnReceive = ctrl_pair.GetCtrlComponent<Button>("btnreceive");
        tfRewardList = ctrl_pair.GetCtrlComponent<Transform>("rewardlist");
        btnGo = ctrl_pair.GetCtrlComponent<Button>("btngo");

        btnReceive.onClick.AddListener(OnBtnReceive);
        btnInComplete.onClick.AddListener(OnBtnInComplete);
        btnGo.onClick.AddListener(OnBtnGo);

        lstBonus = new List<Dbase>();
    }

    //任务ID，状态
    public void SetData(int tid, int st, System.Action<TaskItemCtrl> ReceiveEvent)
    {
        // Both fields are assigned before ShowInfo because ShowInfo and ShowState read them rather
        // than taking parameters.
        taskid = tid;
        state = st;
        OnReceive = ReceiveEvent;
        ShowInfo();
    }

    public void SetState(int st)
    {
        // Only the progress text, slider and buttons are redrawn; the name and reward icons from
        // the last SetData stay as they are.
        state = st;
        ShowState(state);
    }

    private void ShowInfo()
    {
        TaskInfo taskInfo = ConfigMgr.Instance.GetTaskInfo(taskid);
        txtName.text = taskInfo.task_desc;
        ShowState(state);
        ShowReward(taskInfo.reward_id);
    } 

    private void ShowState(int task_state)
    {
        switch (task_state)
        {
            case 0: //未完成
                TaskInfo taskInfo = ConfigMgr.Instance.GetTaskInfo(taskid);
                // The statistic key is the task's effect_para as a string, so progress counts
                // whatever statistic that parameter names.
                int progress = PlayerMgr.Instance.Player.StatisticProfile.GetStatisticData(taskInfo.effect_para.ToString());                
                txtProgress.text = string.Format("{0} / {1}", progress, taskInfo.task_require);
                // Progress is divided as floats so the bar fills in part; for example, 3 of 10
                // sets the slider to 0.3.
                sdExp.value = (float)progress / taskInfo.task_require;
                // Only state 0 updates routeId, but the go button that reads it is shown only in
                // state 0.
                routeId = taskInfo.route; //路线ID
                // A route of 0 means there is nowhere to jump, so the row shows the button that
                // only pops a tip; any other route shows the go button.
                if (routeId == 0)
                {
                    btnInComplete.gameObject.SetActive(true);
                    btnGo.gameObject.SetActive(false);
                }
                else
                {
                    btnInComplete.gameObject.SetActive(false);
                    btnGo.gameObject.SetActive(true);
                }
                btnReceive.gameObject.SetActive(false);
                break;
            case 1: //可领取
                txtProgress.text = LanguageMgr.Instance.GetText("TASKITEMCTRL_89", "完成");//完成
                sdExp.value = 1;
                btnInComplete.gameObject.SetActive(false);
                btnGo.gameObject.SetActive(false);
                btnReceive.gameObject.SetActive(true);
                break;
            case 2: //完成
                txtProgress.text = LanguageMgr.Instance.GetText("TASKITEMCTRL_97", "已领取");//已领取
                sdExp.value = 1;
                btnInComplete.gameObject.SetActive(false);
                btnGo.gameObject.SetActive(false);
                btnReceive.gameObject.SetActive(false);
                break;
        }
    }

    private void ShowReward(int rewardID)
    {
        // Old icons are cleared first so that repeated SetData calls do not pile up reward items.
        GameObjectUtil.ClearChildren(tfRewardList);
        List<RewardInfo> lstRewards = ConfigHelper.GetRewardList(rewardID);

        if (lstRewards.Count > 0)
        {
            lstBonus.Clear();
            RewardInfo rewardInfo = null;
            GameObject obj;
            Dbase dbase;
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
            for (int i = 0; i < lstRewards.Count; i++)
            {
                rewardInfo = lstRewards[i];
                obj = GameObjectUtil.CreateItem(prefab, tfRewardList);
                obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                if (obj != null)
                {
                    var bonusCtrl = obj.GetComponent<BonusCtrl>();
                    // Each reward's type, count and result id become one Dbase, added to lstBonus
                    // in the same order as the icons.
                    dbase = BonusUtil.BuildBonus(rewardInfo.reward_type, rewardInfo.reward_count, rewardInfo.reward_result_id);
                    lstBonus.Add(dbase);
                    bonusCtrl.SetData(dbase);
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnBtnReceive()
    {
        // The row passes itself so the handler can read TaskID and RewardList, then call SetState
        // to update it.
        OnReceive?.Invoke(this);
    } 

    private void OnBtnInComplete()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TASKITEMCTRL_149", "该任务尚未完成"));
    }

    private void OnBtnGo()
    {
        // The route's type info supplies the name of the dialog that JumpMgr opens.
        string Dlg = ConfigMgr.Instance.GetRouteTypeInfo(routeId).route_Dlg;
        JumpMgr.Instance.JumpTo(Dlg, true);
    } 


}
