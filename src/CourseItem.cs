/*
 * A list row for one course. SetData fills the name, direction, cost and button label from the
 * course config. It then uses the course's condition group to decide whether the player sees a
 * learn button or a jump button with a progress count. The owner supplies learn and jump callbacks
 * that receive this row so they can read courseID; clicking the row itself opens a course tip
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Config;
using UnityEngine.UI;
using Swift.Lib;

public class CourseItem : MonoBehaviour
{
    private Text txtName;
    private Text txtDesc;
    private Button btnLearn;
    private Text txtNum;


    //条件满足面板
    /// <summary>
    /// 跳转按钮
    /// </summary>
    private Button btnJump;
    /// <summary>
    /// 进度显示
    /// </summary>
    private Text txtProgress;

    /// <summary>
    /// Set by SetData; the callbacks and the tip dialog read it.
    /// </summary>
    public int courseID;
    private System.Action<CourseItem> OnLearnEvent;
    private System.Action<CourseItem> OnJumpEvent;

    private void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("txtName");
        txtDesc = pair.GetCtrlComponent<Text>("txtDesc");
        btnLearn = pair.GetCtrlComponent<Button>("btnLearn");
        txtNum = pair.GetCtrlComponent<Text>("txtNum");
        btnJump = pair.GetCtrlComponent<Button>("btnJump");
        txtProgress = pair.GetCtrlComponent<Text>("txtProgress");

        btnLearn.onClick.AddListener(OnBtnLearn);
        btnJump.onClick.AddListener(OnBtnJump);
        this.gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int cid, Action<CourseItem> onLearn,Action<CourseItem> onJump)
    {
        this.courseID = cid; ;
        this.OnLearnEvent = onLearn;
        this.OnJumpEvent = onJump;
        CourseInfo cinfo = ConfigMgr.Instance.GetCourseInfo(cid);
        txtName.text = cinfo.name;
        // A negative category means no direction, and the line is left empty.
        if (cinfo.category >= 0)
        {
            txtDesc.text = string.Format(LanguageMgr.Instance.GetText("COURSEITEM_52", "培养方向：{0}"), CourseCataDefine.GetName(cinfo.category));
        }
        else
        {
            txtDesc.text = string.Empty;
        }

        txtNum.text = cinfo.cost_value.ToString();
        int money = PlayerMgr.Instance.Player.Profile.Money;
        // The cost turns red only when it exceeds the player's money; equal money still shows
        // white.
        if (cinfo.cost_value > money)
        {
            txtNum.color = Color.red;
        }
        else
        {
            txtNum.color = Color.white;
        }
        SetCondition(cinfo.condition);

        // root 1 labels the button as learn; any other value labels it as upgrade.
        if (cinfo.root == 1)
        {
            btnLearn.transform.Find("Txt").GetComponent<Text>().text = LanguageMgr.Instance.GetText("COURSEITEM_63", "学习");
        }
        else
        {
            btnLearn.transform.Find("Txt").GetComponent<Text>().text = LanguageMgr.Instance.GetText("COURSEITEM_65", "升级");
        }

    }

    void SetCondition(int gpid)
    {
        // A group id of 0 or less means no condition, so learning is offered directly.
        if (gpid <= 0)
        {
            this.btnJump.gameObject.SetActive(false);
            this.btnLearn.gameObject.SetActive(true);
            return;
        }

        List<CondInfo> conds = ConfigHelper.GetConditionsInGp(gpid);
        int result = 0;
        // Counts conditions whose state is 1. If all are met, including an empty group where 0
        // equals 0, learn is shown; otherwise jump is shown with progress such as 2/3.
        for (int i = 0; i < conds.Count; i++)
        {
            if (PlayerMgr.Instance.Player.GrowProfile.GetCondState(conds[i].id) == 1)
            {
                result += 1;
            }
        }
        if (result == conds.Count)
        {
            this.btnJump.gameObject.SetActive(false);
            this.btnLearn.gameObject.SetActive(true);
        }
        else
        {
            this.btnJump.gameObject.SetActive(true);
            this.btnLearn.gameObject.SetActive(false);
            txtProgress.text = string.Format("{0}/{1}", result, conds.Count);
        }

    }

    void OnBtnLearn()
    {
        if (OnLearnEvent != null)
            OnLearnEvent(this);
    }

    void OnBtnJump()
    {
        
        if (OnJumpEvent != null)
            OnJumpEvent(this);
    }
    private void OnClick()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CourseLookTipDlg", DlgGroup.Middle);
        if (go != null)
        {
            CourseTipDlg cs = go.GetComponent<CourseTipDlg>();
            cs.SetData(this.courseID, false);
        }
    }
}
