/*
 * Drives the course learning dialogs through a Client that records sent requests and answers them
 * with test replies. PutScreens registers minimal dialog prefabs built from named children. Open
 * gives the player age 10, 100 money and course 1 at state 0, and sets condition 1 to the given
 * value. Show opens the list dialog and fills it. One test learns course 1 and checks the request
 * and the tip dialog; the other checks that an unmet condition leads to the condition dialog.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    /// <summary>
    /// Course 1 of the shipped tables: ages 6 to 99, costs 10 silver, needs condition 1.
    /// </summary>
    [Collection("Engine")]
    public class CourseTests
    {
        internal static void PutScreens()
        {
            // Row template holding the learn and jump buttons and the progress text that the tests
            // look up by name.
            GameObject item = D("goItem", typeof(CourseItem), typeof(Image), typeof(Button), T("txtName"), T("txtDesc"), B("btnLearn", T("Txt")), T("txtNum"), B("btnJump"), T("txtProgress"));
            Put("CourseLearnDlg", D("CourseLearnDlg", typeof(CourseLearnDlg), N("tfList"), item, B("btnClose")));
            Put("CourseLookTipDlg", D("CourseLookTipDlg", typeof(CourseTipDlg), T("txtName"), T("txtTitle"), N("tfList"), T("goItem"), I("imgBg")));
            Put("CourseLearnConditionDlg", D("CourseLearnConditionDlg", typeof(CourseLearnConditionDlg), N("tfList"),
                D("goItem", typeof(ConditionItem), T("txtDesc"), B("btnJump"), I("imgSign")), T("txtTitle"), I("imgBg")));
        }

        static Client Open(int cond1)
        {
            Client g = new Client();
            PutScreens();
            // cond is indexed by condition id, so cond1 sets condition 1.
            g.Give("growP", new Dbase("cond", new int[] { 0, cond1 }));
            g.Give("playerP", new Dbase("age", 10, "money", 100, "course", new Dbase("1", 0)));
            return g;
        }

        static GameObject Show()
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("CourseLearnDlg");
            dlg.GetComponent<CourseLearnDlg>().SetData();
            return dlg;
        }

        [Fact]
        public void ACourseIsLearnedFromTheListAndItsRewardsAreShown()
        {
            using (Client g = Open(1))
            {
                // The reply marks course 1 learned, so the refreshed list no longer has a row for
                // it.
                g.Reply = (id, a) => Client.Update("playerP", new Dbase("course", new Dbase("1", 1)));
                GameObject list = Get<Transform>(Show(), "tfList").gameObject;
                CourseItem item = list.GetComponentInChildren<CourseItem>();
                // Condition 1 is met here, so the jump button stays hidden and learning is
                // offered.
                Assert.False(Get<Button>(item.gameObject, "btnJump").gameObject.activeSelf);
                Click(item.gameObject, "btnLearn");

                // The learn request carries the course id as cid.
                Assert.Equal(1, g.Sent(MsgID.CMD_COURSE_LEARN).QueryInt("cid"));
                Assert.Null(list.GetComponentInChildren<CourseItem>());
                GameObject tip = DlgMgr.Instance.FindDlg("CourseLookTipDlg");
                Assert.True(Get<Text>(tip, "txtTitle").gameObject.activeSelf);
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetCourseInfo(1).name, Get<Text>(tip, "txtName").text);
            }
        }

        [Fact]
        public void ACourseWithConditionsLeftShowsThemInsteadOfLearning()
        {
            using (Client g = Open(0))
            {
                CourseItem item = Show().GetComponentInChildren<CourseItem>();
                Assert.False(Get<Button>(item.gameObject, "btnLearn").gameObject.activeSelf);
                // Progress is met conditions over required ones: 0 of 1 here, so the learn button
                // is hidden.
                Assert.Equal("0/1", Get<Text>(item.gameObject, "txtProgress").text);
                Click(item.gameObject, "btnJump");

                ConditionItem cond = DlgMgr.Instance.FindDlg("CourseLearnConditionDlg").GetComponentInChildren<ConditionItem>();
                Assert.True(Get<Button>(cond.gameObject, "btnJump").gameObject.activeSelf);
                // For the unmet condition the jump button shows and the sign image stays hidden.
                Assert.False(Get<Image>(cond.gameObject, "imgSign").gameObject.activeSelf);
            }
        }
    }
}
