using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>Main-line stages: a stage node opens the preview, its fight plays back and the win is reported.</summary>
    [Collection("Engine")]
    public class StageTests
    {
        /// <summary>A player strong enough to win the shipped stages, with the battle screens placed.</summary>
        internal static Client Fighter()
        {
            Client g = new Client();
            // The scene's first object loads the battle scripts and runs the battle timings; its
            // log file is not wanted here.
            new GameObject("StartUp").AddComponent<StartUp>();
            Application.logMessageReceived -= LogHelper.LogFromUnity;
            g.Give("heroP", HeroScreens.Screens.Role(new Dbase()));
            g.Give("playerP", new Dbase("neili", 1, "qx", 100000, "gj", 5000, "fy", 100, "hit", 100, "cls", new Dbase()));
            // Conditions 1 and 2 met: the battle screen's skip (1018) and the lose panel's jumps are open.
            g.Give("growP", new Dbase("cond", new[] { 0, 1, 1 }));
            Screens.Battle();
            return g;
        }

        [Fact]
        public void StageNodeEntersItsGridStageCastsTheWornSkillAndReportsTheWin()
        {
            using (Client g = Fighter())
            {
                // The hero wears Straight Cut (2001, rank 1) and starts with the energy it costs.
                g.Give("skillP", new Dbase("k1", new Dbase("token", "k1", "gid", 20, "htoken", "h0", "lvl", 1)));
                g.Give("heroP", HeroScreens.Screens.Role(new Dbase(), "k1"));
                g.Give("growP", new Dbase("iea", 200));
                Screens.StageView();
                GameObject node = D("StageItem", N("PassOb"), N("LockOb"), N("FightOb"), Texts("StageTxt", "NameTxt"), N("BossOb"), typeof(StageItemCtrl));
                node.SetActive(true);
                node.GetComponent<StageItemCtrl>().SetData(global::Game.Config.ConfigMgr.Instance.GetStageInfo(6001));
                EventTriggerListener.Get(Get<Transform>(node, "FightOb").gameObject).onPointerClick.Invoke(new PointerEventData(null));

                GameObject view = DlgMgr.Instance.FindDlg("StageViewDlg");
                Assert.True(view.activeSelf);
                Assert.Equal("Village Road", Get<Text>(view, "NameTxt").text);

                g.Reply = (id, args) => id == 3750 ? new Dbase("bonusLst", new Dbase[0]) : null;
                Click(view, "BattleBtn");
                // The cast copies the skill effect into the left camp's effect list, its text the skill's name.
                Transform effects = DlgMgr.Instance.FindDlg("BattleDlg").transform.Find("CampL/Skill/tfContent");
                g.Net.Pump(() => effects.childCount > 0);
                Text name = effects.GetChild(0).Find("SkillTxt").GetComponent<Text>();
                Assert.Equal("Straight Cut", name.text);
                Dbase sent = g.Sent(3750);
                Assert.Equal(6001, sent.QueryInt("stage"));
                Assert.Equal(1, sent.QueryInt("type"));
                Assert.Equal(10101, sent.QueryInt("cid"));
                Assert.True(Get<Transform>(DlgMgr.Instance.FindDlg("SummaryDlg"), "Win").gameObject.activeSelf);
            }
        }
    
        /// <summary>Opens stage 6001 of the village grid as the map does and starts its fight.</summary>
        static GameObject Fight()
        {
            Screens.StageView();
            ExploreMgr.Instance.MainLineLevel(10101, 6001);
            Click(DlgMgr.Instance.FindDlg("StageViewDlg"), "BattleBtn");
            return DlgMgr.Instance.FindDlg("BattleDlg");
        }

        [Fact]
        public void LostFightShowsTheEnemyLeftAndIsNotReported()
        {
            using (Client g = Fighter())
            {
                g.Give("playerP", new Dbase("qx", 10, "gj", 1));
                Fight();
                g.Net.Pump(() => DlgMgr.Instance.FindDlg("SummaryDlg") != null);
                GameObject lose = Get<Transform>(DlgMgr.Instance.FindDlg("SummaryDlg"), "Lose").gameObject;
                Assert.True(lose.activeSelf);
                Transform enemy = Get<Transform>(lose, "npcLst").Find("0");
                Assert.Equal("Bandit", enemy.Find("Name").GetComponent<Text>().text);
                Assert.Contains("%", enemy.Find("Resulet").GetComponent<Text>().text);
                Assert.Empty(g.Requests.FindAll(r => r.Key == 3750));
            }
        }

        [Fact]
        public void SpeedButtonGoesOneTwoFourAndIsKept()
        {
            using (Client g = Fighter())
            {
                GameObject battle = Fight();
                Assert.Equal(1f, Time.timeScale);
                Click(battle, "AmpBtn");
                Assert.Equal(2f, Time.timeScale);
                Click(battle, "AmpBtn");
                Assert.Equal(4f, Time.timeScale);
                Assert.Equal(4, PlayerPrefs.GetInt("batAmp"));
                Click(battle, "AmpBtn");
                Assert.Equal(1f, Time.timeScale);
            }
        }
    }
}
