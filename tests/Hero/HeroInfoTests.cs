/*
 * Checks the hero tab's numbers against config: the role hero's stats with a worn item added, the
 * attribute details text, the level-up confirm with its cost and score, and the tip shown after
 * the server's reply. One test rebuilds the tab the way the language switch does and checks that a
 * later health change still reaches the new screen without logging errors. ToLevelUp only sets the
 * player's gold, so the cost text turns red when gold falls short of 200.
 */
using Game.Config;
using Swift.Lib;
using Swift.Server;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.HeroScreens
{
    /// <summary>
    /// The hero tab: the role hero's stats with its equipment, the attribute details, and the
    /// level-up from its confirm to the tip.
    /// </summary>
    [Collection("Engine")]
    public class HeroInfoTests
    {
        static string Prop(GameObject info, string prop)
        {
            return Screens.Part(info, "heroprop", prop + "/val").GetComponent<Text>().text;
        }

        /// <summary>Grade 2 grows stats by 110 against grade 1's 100.</summary>
        static Client ToLevelUp(int money)
        {
            return Screens.Login("playerP", new Dbase("money", money));
        }

        [Fact]
        public void TheHeroTabShowsTheRoleHeroWithItsEquipmentAndTheAttributeDetails()
        {
            Dbase worn = new Dbase("token", "e1", "id", 3003, "lvl", 0, "count", 1, "htoken", "h0");
            // Here the worn item sits in slot 2.
            using (Client g = Screens.Login("stuffP", new Dbase("e1", worn), "heroP", Screens.Role(new Dbase("2", "e1"))))
            {
                GameObject info = Screens.ShowHeroInfo();
                // Profile qx 1000 and fy 50, and item 3003 adds 100 hp and 10 defence.
                Assert.Equal("1100", Prop(info, "hp"));
                Assert.Equal("60", Prop(info, "defend"));
                Assert.Equal("100", Prop(info, "attack"));

                Click(info, "btnInfo");
                GameObject details = Screens.Find("AttributeDetails");
                Assert.Equal("Health: 1100", Get<Text>(details, "txtQX").text);
                Assert.Equal("Defence: 60", Get<Text>(details, "txtFY").text);
            }
        }

        [Fact]
        public void TheHeroTabRebuiltByTheLanguageSwitchFollowsTheHealth()
        {
            using (Client g = Screens.Login())
            {
                // A fresh game has no tab listeners yet (earlier tests' hero tabs leave theirs).
                DlgStateMgr.Instance.Init();
                Screens.ShowHeroInfo();
                DlgStateMgr.Instance.SetDlgState(DlgStateMgr.enumWinType.Select, MainDlgState.hero, true);
                // The language switch destroys every screen while the tab is selected; the tab is then opened again.
                DlgMgr.Instance.DestroyAllDlg();
                // The frame lets the destroyed screens go before the tab is shown again.
                Engine.Frame();
                GameObject info = Screens.ShowHeroInfo();
                DlgStateMgr.Instance.SetDlgState(DlgStateMgr.enumWinType.Select, MainDlgState.hero, true);

                // The pushed health must appear on the rebuilt screen, not on the destroyed one.
                g.Give("playerP", new Dbase("qx", 5000));
                Assert.Equal("5000", Prop(info, "hp"));
                Assert.Empty(g.Errors);
            }
        }

        [Fact]
        public void LevelUpShowsItsCostSendsUpLevelAndTheTipAfter()
        {
            using (Client g = ToLevelUp(1000))
            {
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase(), level: 2));
                GameObject info = Screens.ShowHeroInfo();
                Click(info, "btnUpLevel");
                GameObject confirm = Screens.Find("Hero/DlgHeroUpLvlConfirm");
                Assert.Equal("200/1000", Get<Text>(confirm, "money").text);
                // Weighted growth of hero 1001 (9.175) times the ratio step 10.
                Assert.EndsWith("92", Get<Text>(confirm, "score").text);
                Click(confirm, "btnconfirm");

                // The request names the role hero by its token h0.
                Dbase args = g.Sent(MsgID.CMD_HERO_UPLEVEL);
                Assert.Equal("h0", args.QueryString("token"));
                GameObject tip = Screens.Find("Hero/DlgHeroUpLevelTip");
                Assert.True(tip.activeSelf);
                // hp_init 500 + hp_grow 1.5 × grow_ratio.
                Assert.Equal("650", Screens.Part(tip, "hp", "Oldtxt").GetComponent<Text>().text);
                // 500 + 1.5 × 100 gives 650 at grade 1; 500 + 1.5 × 110 gives 665 at grade 2.
                Assert.Equal("665", Screens.Part(tip, "hp", "Nowtxt").GetComponent<Text>().text);
                // Force: hp 1000 × 0.25 + attack 100 × 3 + defence 50 × 2, less the step of 92.
                Assert.Equal("558", Screens.Part(tip, "score", "Oldtxt").GetComponent<Text>().text);
                // 250 + 300 + 100 is 650, the new score; 558 is that less 92.
                Assert.Equal("650", Screens.Part(tip, "score", "Nowtxt").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void ShortGoldShowsRedAndARefusedLevelUpShowsTheReasonAndNoTip()
        {
            using (Client g = ToLevelUp(100))
            {
                g.Reply = (id, a) => RpcResponseUtil.CommonError("no gold");
                Click(Screens.ShowHeroInfo(), "btnUpLevel");
                GameObject confirm = Screens.Find("Hero/DlgHeroUpLvlConfirm");
                // Gold below the 200 cost is wrapped in a red color tag.
                Assert.Equal("200/<color=red>100</color>", Get<Text>(confirm, "money").text);
                Click(confirm, "btncancel");
                Assert.False(confirm.activeSelf);
                // Cancel closes the confirm without sending any request.
                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_HERO_UPLEVEL);

                // Opening it again reuses the same confirm object, so the earlier reference still
                // works.
                Click(Screens.Find("Hero/DlgHeroInfo"), "btnUpLevel");
                Click(confirm, "btnconfirm");
                g.Sent(MsgID.CMD_HERO_UPLEVEL);
                Assert.Equal("no gold", g.Tip);
                // The refusal goes to the tip text, not the message box, and no level-up tip
                // screen is created.
                Assert.Null(Screens.Find("Hero/DlgHeroUpLevelTip"));
            }
        }
    }
}
