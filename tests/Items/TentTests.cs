/*
 * Tests TentDlg for the farm building. growP holds its level, bmlvl, and its level cap, bml, and
 * upgrading sends CMD_BUILD_UPGRADE. The level text is compared with the TENTDLG_1 language string
 * formatted with level and cap, so the test doesn't depend on the wording. The last test
 * hand-builds DlgMenpai and registers DlgYingsheng to check what the tent's two buttons open.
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
    /// The home tab: the farm (building 1) of the shipped tables costs 100 silver at level 1.
    /// </summary>
    [Collection("Engine")]
    public class TentTests
    {
        internal static void PutScreens()
        {
            Put("TentDlg", D("TentDlg", typeof(TentDlg), N("Grid", B("btnFarm"), B("btnGold")), I("imgBuilding"), T("txtName"), T("txtLevel"), T("txtDesc"),
                T("txtProduct"), T("txtCost"), B("btnUpgrade"), B("btnMenpai"), B("btnYingsheng")));
        }

        static GameObject Open(Client g)
        {
            PutScreens();
            GameObject dlg = Screens.Show("TentDlg", DlgGroup.Bottom);
            dlg.GetComponent<TentDlg>().SetData();
            return dlg;
        }

        [Fact]
        public void ABuildingIsUpgradedAndShowsItsNewLevel()
        {
            using (Client g = Screens.Login("growP", new Dbase("bmlvl", 1, "bml", 2)))
            {
                GameObject dlg = Open(g);
                Assert.True(dlg.transform.Find("Grid/btnFarm").gameObject.activeSelf);
                Assert.False(dlg.transform.Find("Grid/btnGold").gameObject.activeSelf);
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("TENTDLG_1"), 1, 2), Get<Text>(dlg, "txtLevel").text);
                // The reply raises bmlvl to 2, and the text is then expected to read level 2 of
                // cap 2.
                g.Reply = (id, a) => Client.Update("growP", new Dbase("bmlvl", 2));
                Click(dlg, "btnUpgrade");

                // ca 1 names the farm, building 1.
                Assert.Equal(1, g.Sent(MsgID.CMD_BUILD_UPGRADE).QueryInt("ca"));
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("TENTDLG_1"), 2, 2), Get<Text>(dlg, "txtLevel").text);
            }
        }

        /// <summary>
        /// Case 1 has a cap of 1 at level 1, so the farm can't rise. Case 2 has 99 silver, one
        /// short of the 100 the farm costs. Each case must show a tip and send nothing.
        /// </summary>
        [Theory]
        [InlineData(1, 1000)]
        [InlineData(2, 99)]
        public void AnUpgradeAtTheCapOrUnpaidIsNotSent(int limit, int money)
        {
            using (Client g = Screens.Login("growP", new Dbase("bmlvl", 1, "bml", limit), "playerP", new Dbase("money", money)))
            {
                Click(Open(g), "btnUpgrade");
                // Count runs the network for a moment before counting, so a late request would
                // still be seen.
                Assert.Equal(0, Screens.Count(g, MsgID.CMD_BUILD_UPGRADE));
                Assert.NotNull(g.Tip);
            }
        }

        [Fact]
        public void TheSectAndTheMarketAreReachedFromTheTent()
        {
            using (Client g = Screens.Login())
            {
                // DlgMenpai is built by hand, with its button fields assigned directly. It is kept
                // inactive while being filled, so Unity defers its Awake until it is activated.
                GameObject menpai = new GameObject("DlgMenpai");
                menpai.SetActive(false);
                DlgMenpai sect = menpai.AddComponent<DlgMenpai>();
                sect.btnUpgrade = B("btnUpgrade", N("redpoint")).GetComponent<Button>();
                sect.btnMarket = B("btnMarket", N("redpoint")).GetComponent<Button>();
                sect.btnBar = B("btnBar", N("redpoint")).GetComponent<Button>();
                sect.btnSkill = B("btnSkill", N("redpoint")).GetComponent<Button>();
                sect.btnHorse = B("btnHorse").GetComponent<Button>();
                sect.btnJoinResearch = B("btnJoinResearch").GetComponent<Button>();
                foreach (Button b in new[] { sect.btnUpgrade, sect.btnMarket, sect.btnBar, sect.btnSkill, sect.btnHorse, sect.btnJoinResearch })
                {
                    // SetParent with false keeps each button's local transform, and each button is
                    // then activated explicitly.
                    b.transform.SetParent(menpai.transform, false);
                    b.gameObject.SetActive(true);
                }
                Put("DlgMenpai", menpai);
                // Each market button gets lock and Tip children, and which locks show is read
                // after the tab opens.
                System.Func<string, GameObject> lockable = name => B(name, N("lock"), N("Tip"));
                Put("DlgYingsheng", D("DlgYingsheng", typeof(DlgYingsheng), lockable("btnJY"), lockable("btnZF"), lockable("btnSS"), lockable("btnJS"), B("btnInfo")));
                GameObject dlg = Open(g);

                Click(dlg, "btnMenpai");
                GameObject shown = DlgMgr.Instance.FindDlg("DlgMenpai");
                Assert.True(shown.transform.Find("btnJoinResearch").gameObject.activeSelf);
                Assert.True(shown.transform.Find("btnBar/redpoint").gameObject.activeSelf);

                Click(dlg, "btnYingsheng");
                GameObject market = DlgMgr.Instance.FindDlg("DlgYingsheng");
                // For this player, btnJS is expected to be open while btnJY is still locked.
                Assert.False(market.transform.Find("btnJS/lock").gameObject.activeSelf);
                Assert.True(market.transform.Find("btnJY/lock").gameObject.activeSelf);
            }
        }
    }
}
