using System.Collections.Generic;
using System.Reflection;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// The secret-code box that the hero tab's btnCDKey opens ("ExchangeCodeDlg"), and the GM panel
    /// that code "1" opens on a loopback login.
    /// </summary>
    [Collection("Engine")]
    public class CdKeyTests
    {
        /// <summary>
        /// Taps btnCDKey's handler of a hero tab (its whole screen is the hero tests' work) and types
        /// the code into the box it opens.
        /// </summary>
        static void Enter(string key)
        {
            Put("ExchangeCodeDlg", Client.ConfirmBox<CDKDlg>("ExchangeCodeDlg"));
            // The hero object stays inactive, and Unity runs no Awake on a component added to an
            // inactive object. The tab's own setup therefore never runs; only the private btnCDKey
            // handler does.
            GameObject hero = new GameObject("DlgHeroInfo");
            hero.SetActive(false);
            // The handler is non-public, so it is reached by reflection.
            typeof(DlgHeroInfo).GetMethod("OnBtnCDKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hero.AddComponent<DlgHeroInfo>(), null);

            CDKDlg shown = DlgMgr.Instance.FindDlg("ExchangeCodeDlg").GetComponent<CDKDlg>();
            shown.inputField.text = key;
            shown.btnConfirm.onClick.Invoke();
        }

        [Fact]
        public void ACodeIsExchangedForItsReward()
        {
            using (Client g = Screens.Login())
            {
                g.Reply = (id, a) => new Dbase("bonusLst", new List<Dbase> { new Dbase("type", 1, "num", 100) });
                Enter("ABCD-1234");

                Assert.Equal("ABCD-1234", g.Sent(MsgID.CMD_CDKEY).QueryString("key"));
                // Exactly one CDKEY request is sent for one confirm.
                Assert.Equal(1, Screens.Count(g, MsgID.CMD_CDKEY));
                Assert.Single(DlgMgr.Instance.FindDlg("BonusDlg").GetComponentsInChildren<BonusCtrl>());
            }
        }

        [Fact]
        public void CodeOneOpensTheGmPanelThatGrantsAnItem()
        {
            using (Client g = Screens.Login())
            {
                Put("GM", D("GM", typeof(GMDlg), N("ifID", typeof(InputField)), N("ifCount", typeof(InputField)), T("txtName"), T("txtCount"), B("btnCancel"), B("btnOk"),
                    N("tgProp", typeof(Toggle)), N("tgItem", typeof(Toggle)), N("tgSkill", typeof(Toggle))));
                Enter("1");
                // Code "1" opens the GM panel in place of sending a CDKEY request.
                Assert.Equal(0, Screens.Count(g, MsgID.CMD_CDKEY));
                GameObject gm = DlgMgr.Instance.FindDlg("GM");
                Get<Toggle>(gm, "tgItem").isOn = true;
                Get<InputField>(gm, "ifID").text = "3030";
                Get<InputField>(gm, "ifCount").text = "5";
                // Typing an id must show that item's name from config before anything is sent.
                Assert.Contains(Game.Config.ConfigMgr.Instance.GetItemInfo(3030).name, Get<Text>(gm, "txtName").text);
                Click(gm, "btnOk");

                Dbase sent = g.Sent(MsgID.CMD_SHOWMEMONEY);
                // With tgItem on, the request carries type 1, then the typed id and count.
                Assert.Equal(new[] { 1, 3030, 5 }, new[] { sent.QueryInt("type"), sent.QueryInt("id"), sent.QueryInt("num") });
            }
        }
    }
}
