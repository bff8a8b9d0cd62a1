using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Map.Ui;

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
                GameObject login = N("DlgLogin", B("login", "name", "test", "age"), N("myName", typeof(InputField)), N("tempId", typeof(InputField)), N("myId", typeof(InputField)));
                DlgLogin dlg = login.AddComponent<DlgLogin>();
                dlg.btnLogin = login.transform.Find("login").GetComponent<Button>();
                dlg.btnGiveName = login.transform.Find("name").GetComponent<Button>();
                dlg.btnTest = login.transform.Find("test").GetComponent<Button>();
                dlg.btnAgeTip = login.transform.Find("age").GetComponent<Button>();
                dlg.ipfMyName = login.transform.Find("myName").GetComponent<InputField>();
                dlg.ipfTempID = login.transform.Find("tempId").GetComponent<InputField>();
                dlg.ipfMyID = login.transform.Find("myId").GetComponent<InputField>();
                // The scene holds the battle screen hidden beside the login.
                dlg.battleDlg = DlgMgr.Instance.ShowDlg("BattleDlg").GetComponent<BattleDlg>();
                dlg.battleDlg.gameObject.SetActive(false);
                login.SetActive(true);
                Engine.Frame();

                dlg.btnTest.onClick.Invoke();
                Assert.True(dlg.battleDlg.gameObject.activeSelf);
                Assert.Contains("\"fcnt\"", dlg.ipfMyID.text);
                g.Net.Pump(() => Get<Text>(dlg.battleDlg.gameObject, "BattleTxt").text != "");
            }
        }
    }
}
