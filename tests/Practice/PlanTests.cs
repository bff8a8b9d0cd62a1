/*
 * Drives the practice plan screens on a logged-in Client: PutScreens places the four plan dialogs,
 * Open seeds fatigue and the owned course, Show opens PlanDlg and PickSix fills its slots. Each
 * test then clicks execute and checks what reached the server and which dialog follows. The Engine
 * collection keeps these tests from running in parallel, as they share engine singletons and
 * PlayerPrefs, which Client.Dispose clears after each.
 */
using System.Collections.Generic;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    /// <summary>
    /// The plan picks course 1 of the shipped tables (fatigue 10, reward 7001: 100 silver and an
    /// item) into six slots; phase 1 allows 100 fatigue.
    /// </summary>
    [Collection("Engine")]
    public class PlanTests
    {
        static GameObject Item(string name)
        {
            // Off leaves goSelected and goUsed inactive once Add parents them, as on an item not
            // yet picked.
            return D(name, typeof(PlanItemDlg), typeof(Image), typeof(Button), T("txtName"), Off(N("goSelected")), Off(N("goUsed")));
        }

        /// <summary>
        /// A fatigue bar as the plan screens hold it: a fill image and a progressTxt child.
        /// </summary>
        static GameObject Fatigue()
        {
            GameObject bar = N("sdFatigue", typeof(Slider), I("Fill"), T("progressTxt"));
            // N only links a Selectable to its target graphic, so the fill is linked here, or the
            // Slider has no rect to size.
            bar.GetComponent<Slider>().fillRect = (RectTransform)bar.transform.Find("Fill");
            return bar;
        }

        internal static void PutScreens()
        {
            // The six slots, named 0 to 5, become tfSelected's children in order, so slot 0 is
            // child 0.
            List<object> slots = new List<object>();
            for (int i = 0; i < 6; i++)
                slots.Add(Item(i.ToString()));
            Put("PlanDlg", D("PlanDlg", typeof(PlanDlg), N("tfPool"), Item("goItem"), N("BaseTg", typeof(Toggle)), N("SkillTg", typeof(Toggle)), N("goInfo"), I("imgIcon"),
                T("txtName"), T("txtType"), N("tfPropList"), T("goPropItem"), N("tfSelected", slots.ToArray()), T("txtCount"), B("btnClear"),
                B("btnExecute", typeof(TweenScale), T("Text")), B("btnClose"), N("getPanel"), B("btnJumpMain"), B("btnJumpCardShop"), B("btnJumpSkill"), B("btnSkill"),
                T("txtEndless"), B("btnEndless", T("Text"))));
            Put("PlanExecuteDlg", D("PlanExecuteDlg", typeof(PlanExecuteDlg), N("tfList"), T("goItem"), I("imgBg")));
            // A fresh Fatigue() is built for each dialog, since one GameObject can have only one
            // parent.
            Put("PlanEndTipDlg", D("PlanEndTipDlg", typeof(PlanEndTipDlg), N("tfPropList"), T("goPropItem"), I("imgBg"), B("btnAgain"), N("goUpLevel"), N("tfSkillList"),
                N("goSkillItem", T("Name"), N("Small", T("val")), N("Big", T("val")), N("Reward", T("Desc"))), T("txtEndlessTip"), N("goFatigue"), Fatigue(), B("btnBack"),
                D("goSkip", typeof(SkipCtrl), B("btnSkip"))));
            Put("PlanUseDrugDlg", D("PlanUseDrugDlg", typeof(DlgPlanUseDrug), I("imgIcon"), I("imgFrame"), T("txtCount"), B("btnUse", T("Txt")), B("btnClose"), I("imgBg"),
                Fatigue(), B("btnMinus"), B("btnPlus")));
        }

        static Client Open(int fatigue)
        {
            Client g = new Client();
            PutScreens();
            // Course 1 is owned once; fatigue is the caller's, 0 for a plain run or 100, the
            // phase-1 limit.
            g.Give("playerP", new Dbase("age", 10, "phase", 1, "fatigue", fatigue, "course", new Dbase("1", 1)));
            // No condition met yet, so the endless plan (1014) stays locked.
            g.Give("growP", new Dbase("cond", new int[3]));
            return g;
        }

        static GameObject Show()
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("PlanDlg");
            dlg.GetComponent<PlanDlg>().SetData(false);
            return dlg;
        }

        static void PickSix(GameObject dlg)
        {
            // Show fills tfPool first; each click on its first entry puts course 1 into the next
            // free slot, so six clicks fill them all.
            GameObject course = Get<Transform>(dlg, "tfPool").GetChild(0).gameObject;
            for (int i = 0; i < 6; i++)
                course.GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void SixPicksAreCarriedOutAndTheirTotalsShown()
        {
            using (Client g = Open(0))
            {
                RedPointHelper.Instance.SetKnown("UpgradeSkill");
                // Every request gets this reply; its one skill in sk is what the end tip lists as
                // its single skill row.
                g.Reply = (id, a) => new Dbase("sk", new List<int> { 2001 });
                GameObject dlg = Show();
                PickSix(dlg);
                Assert.True(Get<Button>(dlg, "btnExecute").interactable);
                Click(dlg, "btnExecute");

                // Sent runs frames until the request and its reply are handled; cidlist holds
                // course 1 once per slot.
                Assert.Equal(new List<int> { 1, 1, 1, 1, 1, 1 }, g.Sent(MsgID.CMD_PLAN_EXECUTE).QueryList<int>("cidlist"));
                Assert.False(dlg.activeSelf);
                Assert.True(DlgMgr.Instance.FindDlg("PlanExecuteDlg").activeSelf);
                g.Net.Pump(() => DlgMgr.Instance.FindDlg("PlanEndTipDlg") != null);
                GameObject end = DlgMgr.Instance.FindDlg("PlanEndTipDlg");
                List<string> rows = new List<string>();
                foreach (Text t in Get<Transform>(end, "tfPropList").GetComponentsInChildren<Text>())
                    rows.Add(t.text);
                // Worked totals: six runs at 100 silver give +600, and six at fatigue 10 give +60,
                // within the 100 phase 1 allows.
                Assert.Contains(rows, r => r.EndsWith("<color=#cefbde>+600</color>"));
                Assert.Contains(rows, r => r.EndsWith("<color=red>+60</color>"));
                Assert.Equal(1, Get<Transform>(end, "tfSkillList").childCount);
                // The picks are saved as comma-joined course ids, the form the third test writes
                // back in.
                Assert.Equal("1,1,1,1,1,1", PlayerPrefs.GetString("course"));
            }
        }

        [Fact]
        public void AtTheFatigueLimitThePlanOffersAPotionInstead()
        {
            // Starting at 100 fatigue, the limit is already reached, so execute opens the potion
            // dialog instead of sending the plan.
            using (Client g = Open(100))
            {
                g.Give("stuffP", new Dbase("s1", new Dbase("token", "s1", "id", 3034, "count", 5)));
                g.Reply = (id, a) => new Dbase("result", new Dbase[0]);
                GameObject dlg = Show();
                PickSix(dlg);
                Click(dlg, "btnExecute");
                GameObject drug = DlgMgr.Instance.FindDlg("PlanUseDrugDlg");
                // The dialog offers 3; one minus leaves 2, the num the item-use request carries.
                Assert.Equal("3 / 3", Get<Text>(drug, "txtCount").text);
                Click(drug, "btnMinus");
                Click(drug, "btnUse");

                Dbase use = g.Sent(MsgID.CMD_ITEM_USE);
                Assert.Equal(3034, use.QueryInt("id"));
                Assert.Equal(2, use.QueryInt("num"));
                Assert.False(drug.activeSelf);
                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_PLAN_EXECUTE);
            }
        }

        [Fact]
        public void SavedPicksComeBackASlotClickDropsOneAndFewerThanSixAreNotSent()
        {
            using (Client g = Open(0))
            {
                // Written after Open and before Show, so the dialog restores two picks of course
                // 1.
                PlayerPrefs.SetString("course", "1,1");
                GameObject dlg = Show();
                Assert.Equal("(2/6)", Get<Text>(dlg, "txtCount").text);
                // Clicking a filled slot drops its pick, taking the count from 2 to 1.
                Get<Transform>(dlg, "tfSelected").GetChild(0).GetComponent<Button>().onClick.Invoke();
                Assert.Equal("(1/6)", Get<Text>(dlg, "txtCount").text);

                Click(dlg, "btnExecute");
                // Frames run for 0.3 seconds so any request made would reach the server; none is,
                // and a tip shows instead.
                g.Net.Run(0.3);
                Assert.Empty(g.Requests);
                Assert.NotNull(g.Tip);
            }
        }
    }
}
