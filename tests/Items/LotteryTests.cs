/*
 * Drives the tavern lottery dialog for a logged-in Client. Each test registers a hand-built
 * LotteryDlg prefab and opens it through DlgMgr. It then sets g.Reply to script the server's
 * answer, clicks a button, and checks both the request the client sent and how the dialog redrew.
 * Draws builds the bonusLst that the replies carry. Request 3001 carries draws, 3002 the pool
 * switch and 3003 the progress claim.
 */
using System.Collections.Generic;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// The tavern's draws as DlgMenpai opens them; progress reward 1 of the shipped table needs 10
    /// draws.
    /// </summary>
    [Collection("Engine")]
    public class LotteryTests
    {
        /// <summary>
        /// Builds the dialog with every child node the test later reaches. Both result panels start
        /// inactive, so a test can tell when a draw opens one. NormTg is switched on before
        /// registration, so the dialog opens on the normal pool.
        /// </summary>
        static GameObject Open(Client g)
        {
            List<object> ten = new List<object> { typeof(LotteryTenPanel), T("CostTxt"), B("TenBtn"), B("BackBtn") };
            // The ten-draw panel gets ten plain children named "1" to "10" beside its own CostTxt,
            // TenBtn and BackBtn.
            for (int i = 1; i <= 10; i++)
                ten.Add(N(i.ToString()));
            List<object> parts = new List<object> { typeof(LotteryDlg), N("NormTg", typeof(Toggle)), N("CampTg", typeof(Toggle)), B("BonusBtn", typeof(TweenScale)),
                Off(D("OnePanel", typeof(LotteryOnePanel), N("Content"), B("BackBtn"), I("BG"))), Off(D("TenPanel", ten.ToArray())) };
            foreach (string txt in new[] { "GemTxt", "CampTicketTxt", "NormTicketTxt", "TimeTxt", "OneCostTxt", "TenCostTxt", "ProgressTxt" })
                parts.Add(T(txt));
            foreach (string img in new[] { "CampImg", "CampImg2", "ProgressImg" })
                parts.Add(I(img));
            foreach (string btn in new[] { "SwitchBtn", "OneBtn", "TenBtn", "OneBtnNormalTicket", "TenBtnNormalTicket", "OneBtnCampTicket", "TenBtnCampTicket", "InfoBtn", "BackBtn" })
                parts.Add(B(btn));
            GameObject prefab = D("LotteryDlg", parts.ToArray());
            prefab.transform.Find("NormTg").GetComponent<Toggle>().isOn = true;
            Put("LotteryDlg", prefab);
            return DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
        }

        /// <summary>
        /// Returns n rewards of type 3 whose num runs 10, 11, and so on up to 10+n-1. A single draw
        /// therefore yields num 10, which is the "10" later read from the result's CntTxt.
        /// </summary>
        static List<Dbase> Draws(int n)
        {
            List<Dbase> lst = new List<Dbase>();
            for (int i = 0; i < n; i++)
                lst.Add(new Dbase("type", 3, "num", 10 + i));
            return lst;
        }

        [Fact]
        public void OneDrawWithGemsShowsItsReward()
        {
            using (Client g = Screens.Login())
            {
                GameObject dlg = Open(g);
                g.Reply = (id, a) => new Dbase("bonusLst", Draws(1));
                Click(dlg, "OneBtn");

                Dbase sent = g.Sent(3001);
                // Compares type 0, times 1 and costType 1 in one assertion, so a mismatch reports
                // all three values together.
                Assert.Equal(new[] { 0, 1, 1 }, new[] { sent.QueryInt("type"), sent.QueryInt("times"), sent.QueryInt("costType") });
                Assert.True(Get<Transform>(dlg, "OnePanel").gameObject.activeSelf);
                Assert.Equal("10", Get<Transform>(dlg, "OnePanel").GetComponentInChildren<BonusCoinCtrl>().GetComponent<UICtrlPair>().GetCtrlComponent<Text>("CntTxt").text);
            }
        }

        [Fact]
        public void TenDrawsAreDrawnAgainFromTheirPanel()
        {
            using (Client g = Screens.Login())
            {
                GameObject dlg = Open(g);
                g.Reply = (id, a) => new Dbase("bonusLst", Draws(10));
                Click(dlg, "TenBtn");
                Assert.Equal(10, g.Sent(3001).QueryInt("times"));
                GameObject panel = Get<Transform>(dlg, "TenPanel").gameObject;
                Assert.True(panel.activeSelf);
                Assert.Equal("900", Get<Text>(panel, "CostTxt").text);

                // Clearing the log means the following Sent(3001) can only match the repeat
                // request from the panel's own TenBtn, not the first draw.
                g.Requests.Clear();
                Click(panel, "TenBtn");
                Dbase again = g.Sent(3001);
                Assert.Equal(new[] { 0, 10, 1 }, new[] { again.QueryInt("type"), again.QueryInt("times"), again.QueryInt("costType") });
            }
        }

        [Fact]
        public void TheProgressRewardIsClaimedWhenFull()
        {
            // A lotct of 12 against a lotut of 0 is expected to show as 10/10. The reply raises
            // lotut to 10, after which the text is 2/10, matching 12 minus 10.
            using (Client g = Screens.Login("playerP", new Dbase("lotfb", 1, "lotct", 12, "lotut", 0)))
            {
                GameObject dlg = Open(g);
                Assert.Equal("10/10", Get<Text>(dlg, "ProgressTxt").text);
                // An enabled TweenScale on BonusBtn is what this test takes as the sign that the
                // progress reward can be claimed.
                Assert.True(Get<Button>(dlg, "BonusBtn").GetComponent<TweenScale>().enabled);
                g.Reply = (id, a) =>
                {
                    // The reply both updates playerP and carries a one-item bonusLst, and the test
                    // then expects OnePanel to be open.
                    Dbase r = Client.Update("playerP", new Dbase("lotut", 10));
                    r.Add("bonusLst", Draws(1));
                    return r;
                };
                Click(dlg, "BonusBtn");

                g.Sent(3003);
                Assert.Equal("2/10", Get<Text>(dlg, "ProgressTxt").text);
                Assert.True(Get<Transform>(dlg, "OnePanel").gameObject.activeSelf);
            }
        }
        [Fact]
        public void ThePoolIsSwitchedToAnotherFaction()
        {
            // The player starts in pool 1 (lott 1). The two faction items, Camp1 and Camp2, are
            // hand-built SwitchItemCtrl objects whose type field is set directly.
            using (Client g = Screens.Login("playerP", new Dbase("lott", 1)))
            {
                System.Func<int, GameObject> faction = type =>
                {
                    GameObject item = D("Camp" + type, typeof(SwitchItemCtrl), B("GrayOb"), N("HighLightOb"), T("TimeTxt"));
                    item.GetComponent<SwitchItemCtrl>().type = type;
                    return item;
                };
                Put("LotterySwitchDlg", D("LotterySwitchDlg", typeof(LotterySwitchDlg), faction(1), faction(2), B("BackBtn")));
                Click(Open(g), "SwitchBtn");
                // Camp2 is read from the switch dialog DlgMgr actually opened, not from the
                // registered prefab.
                GameObject other = DlgMgr.Instance.FindDlg("LotterySwitchDlg").transform.Find("Camp2").gameObject;
                Assert.False(Get<Transform>(other, "HighLightOb").gameObject.activeSelf);
                g.Reply = (id, a) => Client.Update("playerP", new Dbase("lott", 2));
                // Tapping the grayed item raises NormalConfirmDlg, and 3002 is only expected after
                // its confirm button is invoked. The reply changing lott to 2 is followed by
                // Camp2's highlight turning on.
                Click(other, "GrayOb");
                DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>().btnConfirm.onClick.Invoke();

                Assert.Equal(2, g.Sent(3002).QueryInt("type"));
                Assert.True(Get<Transform>(other, "HighLightOb").gameObject.activeSelf);
            }
        }
    }
}
