/*
 * Exercises the inner force dialog: breaking out to the next level through the item confirm,
 * taking a drug, and breathing by holding a ring button. Open puts the player at inner force 2
 * with the given exp, use counts and item 3030 count. Condition 1 is met, so the drug and
 * breathing panels show. Press invokes the breathe button's pointer down or up listener directly,
 * and g.Net.Run advances time so a hold can be measured. Replies either update playerP or return a
 * plain Dbase whose exp field appears in the tip.
 */
using Ixvera.Gs;
using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    /// <summary>
    /// Inner force 2 of the shipped tables needs 200 exp; force 3 costs one item 3030.
    /// </summary>
    [Collection("Engine")]
    public class NeiliTests
    {
        internal static void PutScreens()
        {
            GameObject drug = D("goDrugItem", typeof(DrugItemDlg), I("imgIcon"), I("imgFrame"), T("txtNum"), T("txtEffect"), T("txtRank"));
            GameObject dlg = D("NeiliDlg", typeof(NeiliDlg), T("txtLevel"), T("txtSubLevel"), N("sdExp", typeof(Slider)), T("txtExp"), T("needTxt"), T("txtEffciency"),
                T("txtNextTime"), N("sdRunning", typeof(Slider)), N("goDrugPanel"), N("goTiaoxiPanel"), B("btnInfo"), B("btnUpLevel", T("Text")), B("btnUpSubLevel", T("Text")),
                B("btnBreathe", T("Text")), B("btnChuanGong"), B("btnBack"), T("txtCount"), N("tfDrugList"), drug, T("txtBreatheCnt"), T("txtBreatheTime"),
                I("imgBreathe"), I("imgTiaoxi"), T("txtTiaoxiPro"), T("txtNoDrug"), B("btnBreathQuick"));
            // Gives the hold ring a 0 to 100 range instead of the slider's default 0 to 1.
            dlg.transform.Find("sdRunning").GetComponent<Slider>().maxValue = 100;
            Put("NeiliDlg", dlg);
            Put("NeiliLevelUpConfirmDlg", D("NeiliLevelUpConfirmDlg", typeof(NeiliLevelUpConfirmDlg), T("txtNow"), T("txtNext"), I("imgIcon"), I("imgFrame"), T("txtCount"),
                T("txtTitle"), T("txtTip"), B("btnClose"), B("btnBreakOut", T("Text"))));
            Put("NeiliLevelUpTip", D("NeiliLevelUpTip", typeof(NeiliLevelUpTip), N("tfLevel", T("Now"), T("Next")), N("tfHP"), N("tfAttack"), N("tfDefend"), T("txtGrow"), I("imgBg")));
        }

        /// <summary>
        /// A player at inner force 2 with this exp, breathing and drug uses and items 3030; the
        /// drug and breathing panels open with condition 1.
        /// </summary>
        static Client Open(int exp, int uses, int items)
        {
            Client g = new Client();
            PutScreens();
            g.Give("growP", new Dbase("cond", new int[] { 0, 1 }));
            // uses sets both txtimes and fytimes, so breathing and drugs start with the same
            // count.
            g.Give("playerP", new Dbase("neili", 2, "nlexp", exp, "txtimes", uses, "fytimes", uses, "age", 20));
            g.Give("stuffP", new Dbase("s1", new Dbase("token", "s1", "id", 3030, "count", items)));
            return g;
        }

        static GameObject Show()
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("NeiliDlg");
            dlg.GetComponent<NeiliDlg>().SetData();
            return dlg;
        }

        static void Press(GameObject dlg, bool down)
        {
            // Calls the stored pointer handler with an empty event, bypassing the event system.
            EventTriggerListener l = EventTriggerListener.Get(Get<Button>(dlg, "btnBreathe").gameObject);
            (down ? l.onPointerDown : l.onPointerUp).Invoke(new PointerEventData(null));
        }

        [Fact]
        public void FullExpBreaksOutThroughTheItemConfirmAndShowsTheNewLevel()
        {
            using (Client g = Open(200, 0, 1))
            {
                // The reply moves the player to force 3 with exp reset, which closes the confirm
                // and brings up the level-up tip.
                g.Reply = (id, a) => Client.Update("playerP", new Dbase("neili", 3, "nlexp", 0));
                GameObject dlg = Show();
                // 200 exp fills force 2, so this opens the breakout confirm instead of sending
                // right away.
                Click(dlg, "btnUpSubLevel");
                GameObject confirm = DlgMgr.Instance.FindDlg("NeiliLevelUpConfirmDlg");
                // Breaking out to force 3 costs one item 3030, and the player holds one.
                Assert.Equal("1 / 1", Get<Text>(confirm, "txtCount").text);
                Click(confirm, "btnBreakOut");

                g.Sent(MsgID.CMD_NEILI_BREAKOUT);
                Assert.False(confirm.activeSelf);
                GameObject tip = DlgMgr.Instance.FindDlg("NeiliLevelUpTip");
                Assert.True(tip.activeSelf);
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetNeiliInfo(3).add_prop_desc, Get<Text>(tip, "txtGrow").text);
                // After the level change the sub-level button is hidden.
                Assert.False(Get<Button>(dlg, "btnUpSubLevel").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ABreakOutShortOfItemsIsRefusedBeforeTheServer()
        {
            using (Client g = Open(200, 0, 0))
            {
                Click(Show(), "btnUpSubLevel");
                Click(DlgMgr.Instance.FindDlg("NeiliLevelUpConfirmDlg"), "btnBreakOut");
                // Runs time on so any delayed request would have gone out before the checks.
                g.Net.Run(0.3);

                // Short of items, a message box is shown and nothing reaches the server.
                Assert.NotNull(g.Box);
                Assert.Empty(g.Requests);
            }
        }

        [Fact]
        public void ADrugIsTakenFromTheDrugList()
        {
            using (Client g = Open(0, 5, 2))
            {
                // The reply's exp of 30 is expected to appear in the tip.
                g.Reply = (id, a) => new Dbase("exp", 30);
                GameObject dlg = Show();
                Assert.True(dlg.GetComponent<UICtrlPair>().GetCtrl("goDrugPanel").activeSelf);
                DrugItemDlg drug = Get<Transform>(dlg, "tfDrugList").GetComponentInChildren<DrugItemDlg>();
                // Tapping the drug icon sends that stack's token, s1.
                Tap(Get<Image>(drug.gameObject, "imgIcon").gameObject);

                Assert.Equal("s1", g.Sent(MsgID.CMD_NEILI_DRUG).QueryString("token"));
                Assert.Contains("30", g.Tip);
            }
        }

        [Fact]
        public void BreathingIsSentOnlyWhenTheRingIsHeldFull()
        {
            using (Client g = Open(0, 3, 0))
            {
                g.Reply = (id, a) => new Dbase("exp", 30);
                GameObject dlg = Show();
                // A press released at once leaves the ring short of full, so nothing is sent even
                // after 0.3 seconds.
                Press(dlg, true);
                Press(dlg, false);
                g.Net.Run(0.3);
                Assert.Empty(g.Requests);

                // Time runs on first, then a press held for 2 seconds fills the ring, and its
                // release sends CMD_NEILI_TIAOXI.
                g.Net.Run(2);
                Press(dlg, true);
                g.Net.Run(2);
                Press(dlg, false);
                g.Sent(MsgID.CMD_NEILI_TIAOXI);
                // The tip is NEILIDLG_479 formatted with 10 and 3; 3 matches the breathing count
                // Open gives.
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("NEILIDLG_479"), 10, 3), g.Tip);
            }
        }

        [Fact]
        public void BreathingAtTheExpCapStillRefreshesTheCount()
        {
            // 20000 exp is far beyond force 2's 200, so breathing happens at the cap; the reply
            // only lowers txtimes to 2.
            using (Client g = Open(20000, 3, 0))
            {
                g.Reply = (id, a) => Client.Update("playerP", new Dbase("txtimes", 2));
                GameObject dlg = Show();
                string before = Get<Text>(dlg, "txtBreatheCnt").text;
                Press(dlg, true);
                g.Net.Run(2);
                Press(dlg, false);
                g.Sent(MsgID.CMD_NEILI_TIAOXI);
                g.Net.Run(0.3);
                // The count label still changes after the reply even though no exp could be
                // gained.
                Assert.NotEqual(before, Get<Text>(dlg, "txtBreatheCnt").text);
            }
        }

        [Fact]
        public void QuickBreathingIsOfferedWithABreathPill()
        {
            using (Client g = Open(0, 3, 0))
            {
                // Without item 99999 the quick breathing button stays hidden.
                Assert.False(Get<Button>(Show(), "btnBreathQuick").gameObject.activeSelf);
                g.Give("stuffP", new Dbase("s2", new Dbase("token", "s2", "id", 99999, "count", 1)));
                GameObject dlg = Show();
                // With item 99999 held, the normal breathe button hides in favour of the quick
                // one, which sends CMD_NEILI_TIAOXIQUICK.
                Assert.False(Get<Button>(dlg, "btnBreathe").gameObject.activeSelf);
                Click(dlg, "btnBreathQuick");

                g.Sent(MsgID.CMD_NEILI_TIAOXIQUICK);
            }
        }
    }
}
