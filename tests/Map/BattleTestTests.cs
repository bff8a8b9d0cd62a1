using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>The login screen's battle test: its fixed line-ups fight and the scene's battle screen plays the report.</summary>
    [Collection("Engine")]
    public class BattleTestTests
    {
        [Fact]
        public void TestButtonPlaysItsBattleOnTheScenesBattleScreen()
        {
            using (Client g = StageTests.Fighter())
            {
                Dbase heroes = new Dbase();
                foreach (string token in new[] { "1211", "1511", "1811" })
                    heroes.Add(token, new Dbase("token", token, "id", 1001, "level", 1, "role", token == "1211", "s1", "", "s2", "", "s3", "", "equip", new Dbase()));
                g.Give("heroP", heroes);
                DlgLogin dlg = Prefabs.Login();
                // The scene holds the battle screen hidden beside the login.
                dlg.battleDlg = DlgMgr.Instance.ShowDlg("BattleDlg").GetComponent<BattleDlg>();
                dlg.battleDlg.gameObject.SetActive(false);
                dlg.gameObject.SetActive(true);
                Engine.Frame();

                dlg.btnTest.onClick.Invoke();
                Assert.True(dlg.battleDlg.gameObject.activeSelf);
                Assert.Contains("\"fcnt\"", dlg.ipfMyID.text);
                g.Net.Pump(() => Get<Text>(dlg.battleDlg.gameObject, "BattleTxt").text != "");
            }
        }
    }
}
