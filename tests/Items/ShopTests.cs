/*
 * Tests ShopDlg on its page-1 shop, whose goods entry 9101 sits in the shop1 part with an item and
 * a sold-out flag, so. Open registers the dialog, shows it in the bottom group, calls SetData and
 * runs the network briefly. Buying sends 3501, and a paid restock sends 3502 after a confirm box.
 * A server push of the daily refresh is expected to redraw the open shop.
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
    /// The shop tab on its money shop (page 1): goods 9101 of the shipped table cost 20 disband coins.
    /// </summary>
    [Collection("Engine")]
    public class ShopTests
    {
        /// <summary>
        /// Builds the shop1 entry keyed by the goods id; the replies mark goods as bought by
        /// flipping soldOut.
        /// </summary>
        static Dbase Goods(string id, bool soldOut)
        {
            return new Dbase(id, new Dbase("item", new Dbase("type", 22, "para", 3030, "count", 1), "so", soldOut));
        }

        internal static void PutScreens()
        {
            GameObject item = Off(D("Item", typeof(NewShopItemCtrl), I("Icon"), T("Num"), N("Soldout"), N("BonusPoint"), B("btnBuy"), T("itemTxt"), N("Understood")));
            // Gem, Money and Disband sit inside their boxes, so Name is given each nested path.
            Put("ShopDlg", Name(D("ShopDlg", typeof(ShopDlg), N("GemBox", T("Gem")), N("MoneyBox", T("Money")), N("DisbandBox", T("Disband")), T("TipTxt"), T("RefreshTime"),
                T("txtRefreshTimes"), N("Content"), N("Tg0", typeof(Toggle)), N("Tg1", typeof(Toggle)), N("Tg2", typeof(Toggle)), item, N("goRefreshCount"),
                B("RefreshBtn"), B("btnGemRefresh")), "Gem", "GemBox/Gem", "Money", "MoneyBox/Money", "Disband", "DisbandBox/Disband"));
        }

        static GameObject Open(Client g)
        {
            PutScreens();
            GameObject dlg = Screens.Show("ShopDlg", DlgGroup.Bottom);
            dlg.GetComponent<ShopDlg>().SetData();
            // A short network run after SetData, before any goods cell is read.
            g.Net.Run(0.1);
            return dlg;
        }

        /// <summary>
        /// Found again on every call rather than kept, so each assertion reads the cell as it is at
        /// that moment.
        /// </summary>
        static NewShopItemCtrl Goods(GameObject dlg)
        {
            return Get<Transform>(dlg, "Content").GetComponentInChildren<NewShopItemCtrl>();
        }

        [Fact]
        public void GoodsAreBoughtAndShowSoldOut()
        {
            // A dCoin of 50 covers the 20 coins the goods cost.
            using (Client g = Screens.Login("playerP", new Dbase("dCoin", 50), "shop1", Goods("9101", false)))
            {
                GameObject dlg = Open(g);
                g.Reply = (id, a) => Client.Update("shop1", Goods("9101", true));
                Click(Goods(dlg).gameObject, "btnBuy");

                Assert.Equal(9101, g.Sent(3501).QueryInt("id"));
                Assert.True(Goods(dlg).transform.Find("Soldout").gameObject.activeSelf);
                Assert.False(Get<Button>(Goods(dlg).gameObject, "btnBuy").gameObject.activeSelf);
            }
        }

        [Fact]
        public void APaidRestockIsConfirmedFirst()
        {
            using (Client g = Screens.Login("playerP", new Dbase("neili", 1), "shop1", Goods("9101", false)))
            {
                GameObject dlg = Open(g);
                // Selected as the main screen's shop tab, which attaches its profile listeners.
                DlgStateMgr.Instance.SetDlgState(DlgStateMgr.enumWinType.Select, MainDlgState.shop, true);
                Click(dlg, "RefreshBtn");
                // The confirm box text must mention 2000 before any restock request is sent.
                Assert.Contains("2000", g.Box);
                DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>().btnConfirm.onClick.Invoke();

                Assert.Equal(1, g.Sent(3502).QueryInt("type"));
                // staticP 33 is given after the request, and the restock counter text is expected
                // to follow it to 2.
                g.Give("staticP", new Dbase("33", 2));
                Assert.Equal("Restocks: 2", Get<Text>(dlg, "txtRefreshTimes").text);
            }
        }

        [Fact]
        public void TheDailyRefreshRestocksTheOpenShop()
        {
            using (Client g = Screens.Login("shop1", Goods("9101", false)))
            {
                GameObject dlg = Open(g);
                // The push carries an rKey and rInfo pair that replaces shop1 with a sold-out
                // copy. Pumping ends once the redrawn cell shows Soldout.
                g.Net.Server.Push(MsgID.MSG_REFRESH_DAILY, new Dbase("shop1", new Dbase("rKey", "shop1", "rInfo", Goods("9101", true))));
                g.Net.Pump(() => Goods(dlg) != null && Goods(dlg).transform.Find("Soldout").gameObject.activeSelf);
            }
        }
    }
}
