/*
 * Lists the courses the player can still learn and sends learn requests. SetData rebuilds the list
 * from the player's course states. It keeps courses not yet learned, outside category 7 and inside
 * their age window, sorted by sort and then id. A successful learn reply rebuilds the list and
 * opens a tip for the learned course, and a failure shows the reply's description in a message
 * box.
 */
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CourseLearnDlg : MonoBehaviour
{
    //==============================================================
    Transform tfList;
    GameObject goItem;
    Button btnClose;

    List<CourseItem> lstItems;

    void Awake()
    {
        lstItems = new List<CourseItem>();

        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        tfList = uiCtrlPair.GetCtrlComponent<Transform>("tfList");
        goItem = uiCtrlPair.GetCtrl("goItem");
        btnClose = uiCtrlPair.GetCtrlComponent<Button>("btnClose");
        btnClose.onClick.AddListener(delegate ()
        {
            // Closing only deactivates the dialog, so its rows and curLearnID remain for the next
            // opening.
            this.gameObject.SetActive(false);
        });
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData()
    {
        GameObjectUtil.ClearChildren(tfList);
        lstItems.Clear();

        Dbase db = PlayerMgr.Instance.Player.Profile.CourseList;
        int cid = 0;
        CourseInfo info = null;

        int age = PlayerMgr.Instance.Player.Profile.Age;
        List<CourseInfo> lst = new List<CourseInfo>();

        foreach (KeyValuePair<string, object> kvp in db)
        {
            //未学习的课程
            if ((int)kvp.Value != CourseStateDefine.YES)
            {
                // Keys are course ids stored as strings and values are int states; the cast and
                // parse rely on that shape.
                cid = int.Parse(kvp.Key);
                info = ConfigMgr.Instance.GetCourseInfo(cid);

                // Category 7 is skipped. The rest must satisfy age_appear <= age < age_disappear,
                // so a window of 6 to 10 shows the course at ages 6 through 9.
                if (7 == info.category)
                    continue;

                //符合年龄范围
                if (info.age_appear <= age && age < info.age_disappear)
                    lst.Add(info);
            }
        }

        lst.Sort(Sort);
        for (int i = 0; i < lst.Count; i++)
        {
            AddItem(lst[i].id);
        }
    }

    int Sort(CourseInfo a, CourseInfo b)
    {
        // Ties on sort fall back to id, so two courses with sort 2 and ids 5 and 3 appear as 3,
        // then 5.
        int r = a.sort.CompareTo(b.sort);
        if (0 == r) r = a.id.CompareTo(b.id);
        return r;
    }

    void AddItem(int cid)
    {
        GameObject go = GameObjectUtil.CreateItem(goItem, tfList);
        if (null != go)
        {
            CourseItem item = go.GetComponent<CourseItem>();
            item.SetData(cid, OnLearn, OnJump);
            lstItems.Add(item);
        }
    }

    int curLearnID;

    void OnLearn(CourseItem item)
    {
        // The id is kept for the reply handler, which receives only the response; a second learn
        // sent before the reply overwrites it.
        curLearnID = item.courseID;

        //发送请求
        Dbase db = new Dbase();
        db.Add("cid", curLearnID);

        GameSession.Instance.SendAsyn(MsgID.CMD_COURSE_LEARN, db, OnLearnCallback, true);
    }

    void OnLearnCallback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            // The list is rebuilt from the profile; once the course's state is YES it is filtered
            // out.
            SetData();

            GameObject go = DlgMgr.Instance.ShowDlg("CourseLookTipDlg");
            if (go != null)
            {
                CourseTipDlg ctrl = go.GetComponent<CourseTipDlg>();
                ctrl.SetData(curLearnID, true);
            }
        }
        else
        {
            //错误消息           
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    void OnJump(CourseItem item)
    {
        //弹出条件框
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(item.courseID);
        string courseText = string.Format("{0}({1})", info.name, CourseCataDefine.GetName(info.category));

        GameObject go = DlgMgr.Instance.ShowDlg("CourseLearnConditionDlg");
        if (go != null)
        {
            CourseLearnConditionDlg ctrl = go.GetComponent<CourseLearnConditionDlg>();
            ctrl.SetData(courseText, info.condition);
        }
    }
}
