/*
 * Tests TaskDlg for task claims and the daily activity track. The task part is an array whose
 * first entry holds task 0's state. staticP carries the activity points under 32 and the
 * claimed-milestone marker ard. Task claims send 3300 and milestone rewards send 3301; each reply
 * updates those parts, and the tests check the redraw.
 */
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// The tasks screen with task 0 of the shipped table (a daily one) done, and the daily activity
    /// milestones (20, 40, ...).
    /// </summary>
    [Collection("Engine")]
    public class TaskTests
    {
        internal static void PutScreens()
        {
            GameObject item = Off(D("goItem", typeof(TaskItemCtrl), T("taskname"), N("exp", typeof(Slider)), T("txtprogress"), B("btnincomplete"), B("btnreceive"),
                N("rewardlist"), B("btngo")));
            GameObject act = D("goAct", typeof(ActivityItemCtrl), N("sldActivity", typeof(Slider)), N("tfContainer"),
                Off(D("goRewardItem", typeof(ActivityRewardItem), T("txtNum"), N("goIncomplete"), N("goUnreceived"), N("goReceived"))), T("txtActivity"));
            Put("TaskDlg", D("TaskDlg", typeof(TaskDlg), typeof(CountDownCtrl), N("tfList", N("tfContainer")), item, N("pro", typeof(Slider)), T("txtpro"), T("lefttime"), act,
                N("tgdaily", typeof(Toggle)), N("tgmain", typeof(Toggle), N("red")), B("BackBtn")));
            // The registered prefab is loaded back through Resources so that tfContainer can be
            // mapped to its nested path, tfList/tfContainer.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/TaskDlg");
            Name(prefab, "tfContainer", "tfList/tfContainer");
        }

        static GameObject Open()
        {
            PutScreens();
            GameObject dlg = Screens.Show("TaskDlg");
            dlg.GetComponent<TaskDlg>().SetData();
            return dlg;
        }

        [Fact]
        public void ADoneTaskIsClaimedAndLeavesTheList()
        {
            // A first task entry of 1 lists task 0 as done. The reply's 2 is the state after the
            // claim, after which its cell is expected to be gone.
            using (Client g = Screens.Login("playerP", new Dbase("task", new[] { 1, 0 })))
            {
                GameObject dlg = Open();
                TaskItemCtrl task = Get<Transform>(dlg, "tfContainer").GetComponentInChildren<TaskItemCtrl>();
                Assert.Equal(0, task.TaskID);
                g.Reply = (id, a) => Client.Update("playerP", new Dbase("task", new[] { 2, 0 }));
                Click(task.gameObject, "btnreceive");

                Assert.Equal(0, g.Sent(3300).QueryInt("taskid"));
                Assert.Null(Get<Transform>(dlg, "tfContainer").GetComponentInChildren<TaskItemCtrl>());
                Assert.NotNull(g.Tip);
            }
        }

        [Fact]
        public void AReachedActivityMilestoneIsClaimedAndShownReceived()
        {
            // 25 activity points reach the 20 milestone but not the 40 one, and ard 0 means
            // nothing has been claimed yet.
            using (Client g = Screens.Login("playerP", new Dbase("task", new[] { 0, 0 }), "staticP", new Dbase("32", 25, "ard", 0)))
            {
                Transform nodes = Get<Transform>(Get<ActivityItemCtrl>(Open(), "goAct").gameObject, "tfContainer");
                GameObject first = nodes.GetChild(0).gameObject, second = nodes.GetChild(1).gameObject;
                Assert.True(Get<Transform>(second, "goIncomplete").gameObject.activeSelf);
                // Tapping the unreached milestone only shows its reward in BonusDlg; Count then
                // confirms no 3301 went out.
                Tap(second);
                Assert.True(DlgMgr.Instance.FindDlg("BonusDlg").activeSelf);
                Assert.Equal(0, Screens.Count(g, 3301));

                g.Reply = (id, a) =>
                {
                    Dbase r = Client.Update("staticP", new Dbase("ard", 1));
                    r.Add("bonusLst", new System.Collections.Generic.List<Dbase> { new Dbase("type", 3, "num", 100) });
                    return r;
                };
                Tap(first);
                // The request names the milestone by its points, 20.
                Assert.Equal(20, g.Sent(3301).QueryInt("para"));
                Assert.True(Get<Transform>(nodes.GetChild(0).gameObject, "goReceived").gameObject.activeSelf);
            }
        }
    }
}
