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
    /// The bag with a stack of five soups (item 3030: type 6, usable).
    /// </summary>
    [Collection("Engine")]
    public class BagTests
    {
        static Client Open(int id = 3030)
        {
            // One stack, token s1, holding five of the given item.
            Client g = Screens.Login("stuffP", Screens.Stuffs("s1", id, 5));
            PutScreens();
            DlgMgr.Instance.ShowDlg("PackDlg", DlgGroup.Bottom).GetComponent<PackDlg>().SetData();
            // The client runs so the bag has filled before any tap.
            g.Net.Run(0.1);
            return g;
        }

        internal static void PutScreens()
        {
            Put("Ctrl/StuffItem", Prefabs.StuffItem());
            Put("PackDlg", D("PackDlg", typeof(PackDlg), N("tfContainer"), N("tgItems", typeof(Toggle)), N("tgEquip", typeof(Toggle)), N("tgAll", typeof(Toggle)),
                B("btnBack"), B("btnBatchCompose"), T("txtCapacity")));
            Put("CommonInfo/DlgItemInfo", D("DlgItemInfo", typeof(DlgItemInfo), B("btnclose"), Prefabs.StuffItem("icon"), T("txtname"), T("txtnum"), T("txttype"), T("txtrank"),
                T("txtguide"), B("btnbuy"), B("btnuse"), B("btnbatchuse"), B("btnget"), B("btndrop"), I("bg"),
                D("condition", typeof(ConditionPanelCtrl), T("txtTitle"), N("goItem"), T("txtUnlock"), N("tfContainer"))));
        }

        /// <summary>Taps the tile of the stack in the bag and returns the item panel it opens.</summary>
        static GameObject Tap()
        {
            GameObject pack = DlgMgr.Instance.FindDlg("PackDlg");
            // This taps the frame of the only tile, the s1 stack.
            Click(Get<Transform>(pack, "tfContainer").GetComponentInChildren<StuffItemCtrl>().gameObject, "frame");
            return DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo");
        }

        [Fact]
        public void AnItemIsUsedFromTheBagAndItsRewardShown()
        {
            using (Client g = Open())
            {
                // The bag counts stacks, so five soups in one stack take one place: "1/...", not
                // "5/...".
                Assert.Equal("1/300", Get<Text>(DlgMgr.Instance.FindDlg("PackDlg"), "txtCapacity").text);
                g.Reply = (id, a) =>
                {
                    // The reply drops the stack from five to four.
                    Dbase r = Client.Update("stuffP", Screens.Stuffs("s1", 3030, 4));
                    r.Add("token", "s1");
                    // One result entry must give one BonusCtrl.
                    r.Add("result", new List<Dbase> { new Dbase("type", 3, "para", 0, "count", 50) });
                    return r;
                };
                Click(Tap(), "btnuse");

                Assert.Equal("s1", g.Sent(3350).QueryString("token"));
                Assert.Single(DlgMgr.Instance.FindDlg("BonusDlg").GetComponentsInChildren<BonusCtrl>());
                // The panel stays open and shows the updated count of four.
                Assert.Equal("4 / 0", Get<Text>(DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo"), "txtnum").text);
            }
        }

        [Fact]
        public void ADroppedStackLeavesTheBag()
        {
            using (Client g = Open())
            {
                g.Reply = (id, a) =>
                {
                    // Setting s1 to null removes the stack.
                    Dbase r = Client.Update("stuffP", new Dbase("s1", null));
                    r.Add("token", "s1");
                    return r;
                };
                Click(Tap(), "btndrop");
                // Dropping needs confirmation, and message 3352 is checked only after the confirm.
                DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>().btnConfirm.onClick.Invoke();

                Assert.Equal("s1", g.Sent(3352).QueryString("token"));
                Assert.False(DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo").activeSelf);
                // The client runs once more so the bag redraws after the removal.
                g.Net.Run(0.1);
                Assert.Null(Get<Transform>(DlgMgr.Instance.FindDlg("PackDlg"), "tfContainer").GetComponentInChildren<StuffItemCtrl>());
            }
        }
        [Fact]
        public void AnItemsWaysToGetAreListed()
        {
            using (Client g = Open(3002))
            {
                Put("HowToGetDlg", D("HowToGetDlg", typeof(HowToGetDlg), I("icon"), I("frame"), T("name"), T("type"), T("num"), T("desc"), N("routeList"), I("bg"),
                    Off(D("routeItem", typeof(RouteItem), T("destination"), T("desc"), B("btnGo")))));
                GameObject info = Tap();
                // Item 3002 is not usable, so its use button is hidden.
                Assert.False(Get<Button>(info, "btnuse").gameObject.activeSelf);
                Click(info, "btnget");

                GameObject how = DlgMgr.Instance.FindDlg("HowToGetDlg");
                // This is the count of the five-item stack.
                Assert.Equal("5", Get<Text>(how, "num").text);
                // Two ways to get item 3002 are listed.
                Assert.Equal(2, Get<Transform>(how, "routeList").GetComponentsInChildren<RouteItem>().Length);
            }
        }
    }
}
