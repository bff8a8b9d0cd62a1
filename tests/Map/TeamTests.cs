/*
 * Tests TeamDlg by placing its prefab layout, opening it for stage 6002 and picking the one listed
 * hero. The test then checks that the pick is saved under the batHero preference, reopens the
 * screen and starts the battle from it.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>Teams: heroes picked for a stage are kept as a preset and sent into the battle.</summary>
    [Collection("Engine")]
    public class TeamTests
    {
        /// <summary>
        /// Shows TeamDlg, hands it stage 6002's row and runs one engine frame before returning it.
        /// The assertions read the screen's children only after that frame.
        /// </summary>
        static DraroTia.Business.TeamDlg Open()
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("TeamDlg");
            dlg.GetComponent<DraroTia.Business.TeamDlg>().SetData(global::Game.Config.ConfigMgr.Instance.GetStageInfo(6002));
            Engine.Frame();
            return dlg.GetComponent<DraroTia.Business.TeamDlg>();
        }

        [Fact]
        public void PickedHeroIsKeptAndFightsTheStage()
        {
            using (Client g = StageTests.Fighter())
            {
                // h0 is the role hero and h1 is a level-3 non-role hero, so only h1 is expected in
                // AllLst.
                g.Give("heroP", new Dbase("h0", new Dbase("token", "h0", "id", 1001, "level", 1, "role", true, "s1", "", "s2", "", "s3", "", "equip", new Dbase()),
                    "h1", new Dbase("token", "h1", "id", 1002, "level", 3, "role", false, "s1", "", "s2", "", "s3", "", "equip", new Dbase())));
                g.Give("playerP", new Dbase("mstage", 6001));
                var parts = new System.Collections.Generic.List<object> { Texts("StageTxt", "LeftPower", "RightPower", "Slot2Txt", "Slot3Txt"), N("Left"), N("Right"), N("AllLst"),
                    Buttons("TipBtn", "ResetBtn", "BattleBtn", "BackBtn"), typeof(DraroTia.Business.TeamDlg) };
                // Each Insert(0) goes in front of the one before it, so the toggles end up ordered
                // "6", "5" … "0", ahead of the texts, containers, buttons and the TeamDlg
                // component.
                for (int i = 0; i < 7; i++)
                    parts.Insert(0, N(i.ToString(), typeof(Toggle)));
                Put("TeamDlg", D("TeamDlg", parts.ToArray()));

                GameObject dlg = Open().gameObject;
                // Two slots are open after the first stage; the role hero is not listed.
                Assert.Equal(2, Get<Transform>(dlg, "Left").childCount);
                // The enemy side shows each stage NPC by name.
                int npc = global::Game.Config.ConfigMgr.Instance.GetStageInfo(6002).Npcs[0];
                Assert.Equal(global::Game.Config.ConfigMgr.Instance.GetNpcInfo(npc).name, Get<Text>(Get<Transform>(dlg, "Right").GetChild(0).gameObject, "RNameTxt").text);
                Transform all = Get<Transform>(dlg, "AllLst");
                Assert.Equal(1, all.childCount);
                Get<Button>(all.GetChild(0).gameObject, "frame").onClick.Invoke();
                Assert.Equal("h1#", PlayerPrefs.GetString("batHero"));
                Assert.NotEqual("0", Get<Text>(dlg, "LeftPower").text);

                // The screen is hidden before Open shows it again, so the second SetData runs with
                // the batHero value that the click stored.
                dlg.SetActive(false);
                dlg = Open().gameObject;
                // The preset puts the hero back in his slot.
                Assert.NotEqual("0", Get<Text>(dlg, "LeftPower").text);
                Click(dlg, "BattleBtn");
                Assert.False(dlg.activeSelf);
                Assert.True(DlgMgr.Instance.FindDlg("BattleDlg").activeSelf);
            }
        }
    }
}
