/*
 * Runs BattleAutoMgr's repeated battle against a stubbed server. The first test lowers the shared
 * GlobalConst.AutoBatStage so a player at main stage 6001 may start. It confirms a first run
 * through NormalConfirmDlg and checks the stage sent and the bonus screen, then starts a second
 * run, which shows a token cost screen. Each stage-pass reply writes the sent stage into playerP's
 * mstage, so the profile follows the run. The second test expects a refusal tip instead of a
 * dialog.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>
    /// Challenge ×10: confirmed, approved by the server, then each next main stage is fought here and passed; the
    /// day's second run costs one rush token (item 3202).
    /// </summary>
    [Collection("Engine")]
    public class AutoBattleTests
    {
        [Fact]
        public void ConfirmedRunPassesTheNextStagesAndSumsTheirBonusAndTheDaysSecondCostsAToken()
        {
            using (Client g = StageTests.Fighter())
            {
                // Unlocked from the first stage on, so the shipped second stage is next.
                int unlock = GlobalConst.AutoBatStage;
                // The value is static and shared by every test in the Engine collection, so the
                // finally block puts it back; without that, later tests would see 6001.
                GlobalConst.AutoBatStage = 6001;
                try
                {
                    // Main stage 6001 makes 6002 the next stage, which is the one checked in the
                    // request and the profile.
                    g.Give("playerP", new Dbase("mstage", 6001));
                    g.Give("stuffP", new Dbase("t1", new Dbase("token", "t1", "id", 3202, "count", 1)));
                    // The approval counts the day's runs (statistic 34).
                    int runs = 0;
                    // Each auto-battle request bumps runs, to 1 after the first and 2 after the
                    // second. A stage pass answers with a 50-money bonus and an extraResponse
                    // setting mstage to the stage sent, so stage 6002 sets MainStage to 6002. Any
                    // other id gets null.
                    g.Reply = (id, args) =>
                        id == MsgID.CMD_AUTO_BATTLE ? Client.Update("staticP", new Dbase("34", ++runs)) :
                        id != MsgID.CMD_STAGE_PASS ? null : new Dbase("bonusLst", new[] { new Dbase("type", BonusType.Money, "num", 50, "para", 0) },
                        "extraResponse", new[] { new Dbase("erId", 1, "para1", new Dbase("rKey", "playerP", "rInfo", new Dbase("mstage", args.QueryInt("stage")))) });

                    BattleAutoMgr.Instance.Begin();
                    DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>().btnConfirm.onClick.Invoke();
                    g.Sent(MsgID.CMD_AUTO_BATTLE);
                    Assert.Equal(6002, g.Sent(MsgID.CMD_STAGE_PASS).QueryInt("stage"));
                    Assert.Equal(6002, g.Player.Profile.MainStage);
                    GameObject bonus = DlgMgr.Instance.FindDlg("BonusDlg");
                    Assert.Equal(1, Get<Transform>(bonus, "Lst").childCount);
                    Assert.Equal(string.Format(LanguageMgr.Instance.GetText("BATTLEAUTOMGR_143"), 1), Get<Text>(bonus, "TipTxt").text);

                    Put("ConfirmWnd", D("ConfirmWnd", typeof(CostConfirmDlg), Texts("txtTitle", "txtMsg", "txtTip", "txtNum", "txtTotal"), I("imgIcon1"), I("imgIcon2"),
                        Buttons("btnConfirm", "btnCancel")));
                    BattleAutoMgr.Instance.Begin();
                    GameObject cost = DlgMgr.Instance.FindDlg("ConfirmWnd");
                    Assert.Equal("1", Get<Text>(cost, "txtNum").text);
                    Assert.Equal("1", Get<Text>(cost, "txtTotal").text);
                    Click(cost, "btnConfirm");
                    // Advances the network 0.3 s so the confirmed second request goes out before
                    // the requests are counted.
                    g.Net.Run(0.3);
                    Assert.Equal(2, g.Requests.FindAll(r => r.Key == MsgID.CMD_AUTO_BATTLE).Count);
                }
                finally
                {
                    GlobalConst.AutoBatStage = unlock;
                }
            }
        }

        /// <summary>
        /// Fighter gives no mstage, so the default threshold is not reached: Begin shows no confirm
        /// dialog and only sets a tip.
        /// </summary>
        [Fact]
        public void RunIsRefusedBeforeItsStage()
        {
            using (Client g = StageTests.Fighter())
            {
                BattleAutoMgr.Instance.Begin();
                Assert.Null(DlgMgr.Instance.FindDlg("NormalConfirmDlg"));
                Assert.NotNull(g.Tip);
            }
        }
    }
}
