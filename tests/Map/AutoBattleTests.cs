using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>Challenge ×10: confirmed, approved by the server, then each next main stage is fought here and passed.</summary>
    [Collection("Engine")]
    public class AutoBattleTests
    {
        [Fact]
        public void ConfirmedRunPassesTheNextStagesAndSumsTheirBonus()
        {
            using (Client g = StageTests.Fighter())
            {
                // Unlocked from the first stage on, so the shipped second stage is next.
                int unlock = GlobalConst.AutoBatStage;
                GlobalConst.AutoBatStage = 6001;
                try
                {
                    g.Give("playerP", new Dbase("mstage", 6001));
                    g.Reply = (id, args) => id != MsgID.CMD_STAGE_PASS ? null : new Dbase("bonusLst", new[] { new Dbase("type", BonusType.Money, "num", 50, "para", 0) },
                        "extraResponse", new[] { new Dbase("erId", 1, "para1", new Dbase("rKey", "playerP", "rInfo", new Dbase("mstage", args.QueryInt("stage")))) });

                    BattleAutoMgr.Instance.Begin();
                    DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>().btnConfirm.onClick.Invoke();
                    g.Sent(MsgID.CMD_AUTO_BATTLE);
                    Assert.Equal(6002, g.Sent(MsgID.CMD_STAGE_PASS).QueryInt("stage"));
                    Assert.Equal(6002, g.Player.Profile.MainStage);
                    GameObject bonus = DlgMgr.Instance.FindDlg("BonusDlg");
                    Assert.Equal(1, Get<Transform>(bonus, "Lst").childCount);
                    Assert.Equal("成功挑战1关", Get<Text>(bonus, "TipTxt").text);
                }
                finally
                {
                    GlobalConst.AutoBatStage = unlock;
                }
            }
        }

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
