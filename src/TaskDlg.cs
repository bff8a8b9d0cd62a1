/*
 * Task dialog with a daily tab and a main-line tab that share one item list. SetData walks the
 * profile's task list, where the index is the task id and the value is its state. It splits tasks
 * by task_type 1 and 3, sorts each group, creates item controls for both groups, then picks a tab.
 * SetFilter shows only items of the chosen type and switches between the main-line progress bar
 * and the daily countdown with activity rewards. Claiming a reward goes to the server, and once
 * the task reads state 2 its item is removed.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Newtonsoft.Json;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;




public class TaskDlg : MonoBehaviour
{
    #region 属性

    Transform tfContainer;
    Transform tfList;

    GameObject goItem;

    Button btnBack;
    Slider sdPro;
    Text txtPro;
    Text txtCD;
    Toggle tgDaily;
    Toggle tgMain;
    GameObject goMainRedpoint;
    ActivityItemCtrl goAct;
    #endregion
    #region 逻辑
    void Awake()
    {
        lstItems = new List<TaskItemCtrl>();
        var vc = this.GetComponent<UICtrlPair>();
        tfContainer = vc.GetCtrlComponent<Transform>("tfContainer");
        tfList = vc.GetCtrlComponent<Transform>("tfList");
        goItem = vc.GetCtrl("goItem");

        sdPro = vc.GetCtrlComponent<Slider>("pro");
        txtPro = vc.GetCtrlComponent<Text>("txtpro");
        txtCD = vc.GetCtrlComponent<Text>("lefttime");
        goAct = vc.GetCtrlComponent<ActivityItemCtrl>("goAct");

        tgDaily = vc.GetCtrlComponent<Toggle>("tgdaily");
        tgDaily.onValueChanged.AddListener(OntgDailyClick);
        tgMain = vc.GetCtrlComponent<Toggle>("tgmain");
        tgMain.onValueChanged.AddListener(OntgMainClick);

        btnBack = vc.GetCtrlComponent<Button>("BackBtn");
        btnBack.onClick.AddListener(OnBtnBack);
        goMainRedpoint = tgMain.transform.Find("red").gameObject;
        //小红点注册
        RedPointMgr.Instance.Register("TaskDlg", this.transform);
        //引导跳转
        JumpRegister();
    }

    void JumpRegister() {
        JumpMgr.Instance.Register(30501, OnBtnDaily);
        JumpMgr.Instance.Register(30502, OnBtnMain);
    }

    //设置数据指令
    public void SetData()
    {
        //数据排序
        int tid;
        int tval;
        List<KeyValuePair<int, int>> lstMain = new List<KeyValuePair<int, int>>();
        List<KeyValuePair<int, int>> lstDaily = new List<KeyValuePair<int, int>>();

        bool bMain2Rd = false;
        bool bDaily2Rd = false;
        PlayerProfile pf = PlayerMgr.Instance.Player.Profile;
        TaskInfo tinfo = null;
        for (int i = 0; i < pf.TaskList.Length; i++)
        {
            tid = i;
            tval = pf.TaskList[i];
            tinfo = ConfigMgr.Instance.GetTaskInfo(tid);
            if (tinfo == null)
            {
                // A task without config is reported with a tip and skipped, so one missing entry
                // does not stop the rest from being listed.
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("TASKDLG_70", "找不到id={0}"), tid));
                continue;
            }
            if (tinfo.task_type == 3 && tval == 2) continue;//任务完成跳过
            if (tinfo.task_type == 3 && tval == 1) bMain2Rd = true;//是否有红点
            if (tinfo.task_type == 1 && tval == 1) bDaily2Rd = true;//是否有红点

            // Task types other than 1 and 3 are neither listed nor counted for red points.
            if (tinfo.task_type == 3) lstMain.Add(new KeyValuePair<int, int>(tid, tval));
            if (tinfo.task_type == 1) lstDaily.Add(new KeyValuePair<int, int>(tid, tval));
        }
        lstMain.Sort(Sort);//排序
        lstDaily.Sort(Sort);//排序
        //处理当前的显示
        GameObjectUtil.ClearChildren(tfContainer);
        lstItems.Clear();
        GameObject goOb;
        TaskItemCtrl ctrl;
        // Main-line items are capped at LINESINVIEW after sorting; daily items are all created.
        int counter = Math.Min(LINESINVIEW, lstMain.Count);
        for (int i = 0; i < counter; i++)
        {
            goOb = GameObjectUtil.CreateItem(goItem, tfContainer);
            if (goOb != null)
            {
                ctrl = goOb.GetComponent<TaskItemCtrl>();
                ctrl.SetData(lstMain[i].Key, lstMain[i].Value, Receive);
                lstItems.Add(ctrl);
            }
        }
        for (int i = 0; i < lstDaily.Count; i++)
        {
            goOb = GameObjectUtil.CreateItem(goItem, tfContainer);
            if (goOb != null)
            {
                ctrl = goOb.GetComponent<TaskItemCtrl>();
                ctrl.SetData(lstDaily[i].Key, lstDaily[i].Value, Receive);
                lstItems.Add(ctrl);
            }
        }
        Vector2 vec2Pos = tfContainer.localPosition;
        // Scrolls the list back to the top after the rebuild.
        vec2Pos.y = 0;
        tfContainer.localPosition = vec2Pos;
        // The main tab is chosen only when some main task has state 1 and no daily task does.
        // Setting isOn fires onValueChanged, and so SetFilter, only when the value changes. An
        // already selected tab is therefore filtered directly.
        if (!bDaily2Rd && bMain2Rd)
        {
            if (tgMain.isOn)
            {
                SetFilter(3);
            }
            else
            {
                tgMain.isOn = true;
            }
        }
        else
        {
            if (tgDaily.isOn)
            {
                SetFilter(1);
            }
            else
            {
                tgDaily.isOn = true;
            }

        }
        goMainRedpoint.SetActive(false);

        //小红点
        RedPointMgr.Instance.Perform("TaskDlg", null);
    }
    //过滤
    void SetFilter(int tasktype)
    {
        //显示状态切换
        TaskInfo tinfo = null;
        for (int i = 0; i < lstItems.Count; i++)
        {
            tinfo = ConfigMgr.Instance.GetTaskInfo(lstItems[i].TaskID);
            if (tinfo != null)
            {
                // Items whose task has no config keep their current visibility.
                lstItems[i].gameObject.SetActive(tinfo.task_type == tasktype);
            }
        }
        sdPro.gameObject.SetActive(tasktype == 3);
        txtCD.gameObject.SetActive(tasktype == 1);
        goAct.gameObject.SetActive(tasktype == 1);
        if (tasktype == 1)
        {
            //活跃度奖励
            goAct.SetData();
            //列表缩小一个高度
            tfList.GetComponent<RectTransform>().offsetMax = new Vector2(0, -180);
            long nextzerotime = 0;
            // 28800000 ms is 8 hours and 86400000 ms is one day. At 10:00 the target is 8 hours
            // past the next day's GetZeroTime value; at 05:00 it is 8 hours past the same day's
            // value.
            if (TimeUtil.GetHourOfDay(TimeUtil.GetTime()) >= 8)
                nextzerotime = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 86400000L + 28800000L;
            else
                nextzerotime = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 28800000L;

            // When the countdown ends, it stops and rebuilds the whole dialog through SetData.
            CountDownCtrl cd = this.GetComponent<CountDownCtrl>();
            cd.SetData(nextzerotime, (t) => { txtCD.text = string.Format(LanguageMgr.Instance.GetText("TASKDLG_160", "刷新时间：{0}"), DlgHelper.GetTimeDesc(t)); },
                () => { cd.Stop(); SetData(); });
        }
        else
        {
            tfList.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
            SetPro();
        }
    }
    int Sort(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
    {
        // State 2 sorts after every other state; otherwise higher states come first, giving the
        // order 1, 0, 2. Ties are broken by the config sort field, then by id. For a = 2 and b = 1
        // this returns 1, placing a after b.
        if (b.Value != a.Value)
        {
            if (b.Value == 2) return -1;
            if (a.Value == 2) return 1;
        }
        int val = b.Value.CompareTo(a.Value);
        if (val == 0)
        {
            TaskInfo info1 = ConfigMgr.Instance.GetTaskInfo(a.Key);
            TaskInfo info2 = ConfigMgr.Instance.GetTaskInfo(b.Key);
            val = info1.sort.CompareTo(info2.sort);
            if (val == 0)
                val = info1.id.CompareTo(info2.id);
        }
        return val;
    }
    //设置进度条
    void SetPro()
    {
        int all = 0;
        int now = 0;
        PlayerProfile pf = PlayerMgr.Instance.Player.Profile;
        for (int i = 0; i < pf.TaskList.Length; i++)
        {
            TaskInfo tinfo = ConfigMgr.Instance.GetTaskInfo(i);
            // Every configured non-daily task counts, including types other than 1 and 3, and
            // state 2 counts as done. For example, 3 done out of 4 gives 0.75 and "3 / 4". The all
            // > 0 check avoids a division by zero.
            if (tinfo == null || tinfo.task_type == 1) continue;//每日任务不算

            if (pf.TaskList[i] == 2)
            {
                now += 1;
            }
            all += 1;
        }
        if (all > 0)
        {
            sdPro.value = now * 1f / all;
            txtPro.text = string.Format("{0} / {1}", now, all);
        }
        else
        {
            sdPro.value = 0;
            txtPro.text = string.Format("{0} / {1}", 0, 0);
        }
    }
    //主线点击
    void OntgMainClick(bool val)
    {
        if (val)
            SetFilter(3);
    }
    void OnBtnMain()
    {
        tgDaily.isOn = false;
        // Selection goes through the toggles so that their listeners call SetFilter.
        tgMain.isOn = true;
    }
    //日常点击
    void OntgDailyClick(bool val)
    {
        if (val)
            SetFilter(1);
    }
    void OnBtnDaily()
    {
        tgDaily.isOn = true;
        tgMain.isOn = false;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //领取奖励
    void Receive(TaskItemCtrl ctrl)
    {
        int taskid = ctrl.TaskID;
        Dbase requestParam = new Dbase();
        requestParam.Add("taskid", taskid);
        GameSession.Instance.SendAsyn(MsgID.CMD_TASK_RECEIVE, requestParam, (args) =>
        {
            if (RpcResponseUtil.IsSuccessAll(args))
            {
                // The item is removed only if the profile already reads state 2 when the response
                // arrives; otherwise the list is left as it is.
                if (PlayerMgr.Instance.Player.Profile.GetTaskState(taskid) == 2)
                {
                    lstItems.Remove(ctrl);
                    // Destroy takes effect at the end of the frame, so ctrl.RewardList is still
                    // readable on the lines below.
                    Destroy(ctrl.gameObject);
                    SetPro();
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(ctrl.RewardList));
                }
            }
            else
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
            }
        }, true);
    }
    void OnBtnBack()
    {
        gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Maximum number of main-line items that SetData creates.
    /// </summary>
    private const int LINESINVIEW = 30;

    /// <summary>
    /// Controls for the items currently in the list, of both types. SetFilter shows or hides them,
    /// and Receive removes claimed ones.
    /// </summary>
    private List<TaskItemCtrl> lstItems;
}
