using System.Collections.Generic;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// Idle income: every building at level 1, the gold store making one gem a minute.
    /// </summary>
    [Collection("Engine")]
    public class AfkTests
    {
        [Fact]
        public void IdleIncomeIsCollectedAndShown()
        {
            Dbase levels = new Dbase("bmlvl", 1, "bglvl", 1, "bdlvl", 1, "bgflvl", 1, "brdlvl", 1);
            // The last collection is one hour ago (3600 * 1000 ms). At one gem a minute that
            // yields 60.
            using (Client g = Screens.Login("growP", levels, "playerP", new Dbase("afklgt", Swift.TimeUtil.GetTime() - 3600 * 1000L)))
            {
                Put("AFKDlg", D("AFKDlg", typeof(AFKDlg), T("TimeVal"), T("MoneyVal"), T("goldTxt"), T("gongfaTxt"), T("CardVal"), T("BreadVal"), T("txtLimit"),
                    N("Lst"), B("GetBtn"), B("CloseBtn"), I("BG")));
                GameObject dlg = Screens.Show("AFKDlg");
                BonusCoinCtrl[] listed = Get<Transform>(dlg, "Lst").GetComponentsInChildren<BonusCoinCtrl>();
                // 60 minutes at one gem each is the count 60 the list must show.
                Assert.Contains(listed, c => c.GetComponent<UICtrlPair>().GetCtrlComponent<UnityEngine.UI.Text>("CntTxt").text == "60");

                g.Reply = (id, a) => new Dbase("bonusLst", new List<Dbase> { new Dbase("type", 1, "num", 60) });
                Click(dlg, "GetBtn");

                g.Sent(MsgID.CMD_AFK_GET);
                Assert.False(dlg.activeSelf);
                // A bonusLst with one entry gives exactly one BonusCtrl.
                Assert.Single(DlgMgr.Instance.FindDlg("BonusDlg").GetComponentsInChildren<BonusCtrl>());
            }
        }
    }
}
