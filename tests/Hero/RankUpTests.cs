using System.Collections.Generic;
using Game.Config;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.HeroScreens
{
    /// <summary>
    /// The hero list and rank-up: a main hero and its materials from the list, the confirm, and
    /// the success screen; and the quick rank-up of ready batches.
    /// </summary>
    [Collection("Engine")]
    public class RankUpTests
    {
        /// <summary>
        /// Logs in owning the heroes (token, hero id pairs) besides the role; a rank-1 hero needs
        /// one rank-1 hero of its group (rule 1#1#1).
        /// </summary>
        static Client Owning(params object[] heroes)
        {
            Dbase all = Screens.Role(new Dbase());
            for (int i = 0; i < heroes.Length; i += 2)
                all.Add((string)heroes[i], Hero((string)heroes[i], (int)heroes[i + 1]));
            Client g = Screens.Login("heroP", all);
            Screens.PlaceRankUp();
            return g;
        }

        static Dbase Hero(string token, int id)
        {
            return new Dbase("token", token, "id", id, "level", 1, "s1", "", "s2", "", "s3", "", "equip", new Dbase());
        }

        /// <summary>The rank-up screen as the hero list's upgrade button opens it.</summary>
        static GameObject OpenRankUp()
        {
            GameObject list = DlgMgr.Instance.ShowDlg("DlgHeroList", DlgGroup.Middle);
            list.GetComponent<DlgHeroList>().SetData();
            Click(list, "btnUpgrade");
            return Screens.Find("HeroRankUpDlg");
        }

        static HeroItemCtrl Tile(GameObject rankUp, string token)
        {
            foreach (HeroItemCtrl tile in Get<Transform>(rankUp, "AllLst").GetComponentsInChildren<HeroItemCtrl>())
                if (tile.heroToken == token)
                    return tile;
            return null;
        }

        static void Pick(HeroItemCtrl tile)
        {
            Click(tile.gameObject, "frame");
        }

        /// <summary>The old and new values of a row of the success screen, by its name.</summary>
        static string Row(GameObject dlg, string name)
        {
            foreach (UICtrlPair row in Get<Transform>(dlg, "PropLst").GetComponentsInChildren<UICtrlPair>())
                if (row.GetCtrlComponent<Text>("NameTxt").text == name)
                    return row.GetCtrlComponent<Text>("OldValTxt").text + ">" + row.GetCtrlComponent<Text>("NewValTxt").text;
            return null;
        }

        [Fact]
        public void AMainHeroAndItsMaterialGoThroughTheConfirmToUpgradeAndTheResult()
        {
            using (Client g = Owning("a", 1001, "b", 1001, "c", 1101))
            {
                g.Reply = (id, a) => Client.Update("heroP", new Dbase("a", Hero("a", 1002), "b", null));
                GameObject rankUp = OpenRankUp();
                Pick(Tile(rankUp, "a"));
                Assert.Equal(HeroItemState.UpArrow, Tile(rankUp, "b").State);
                Assert.Equal(HeroItemState.Locked, Tile(rankUp, "c").State);
                Pick(Tile(rankUp, "b"));
                Click(rankUp, "RankUpBtn");
                Click(Screens.Find("HeroRankUpTipDlg"), "ConfirmBtn");

                Dbase args = g.Sent(MsgID.CMD_HERO_UPGRADE);
                Assert.Equal("a", args.QueryString("token"));
                Assert.Equal("b", args.QueryString("mats"));
                GameObject suc = Screens.Find("HeroRankUpSucDlg");
                Assert.True(suc.activeSelf);
                // hp_init + hp_grow × 100 of hero 1001 (rank 1) and 1002 (rank 2).
                Assert.Equal("650>1000", Row(suc, "气血"));
                Assert.Equal("20>40", Row(suc, "上限"));
                Assert.Null(Tile(rankUp, "b"));
            }
        }

        [Fact]
        public void TheHeroListShowsEveryHeroButTheRoleAndFiltersByCamp()
        {
            using (Client g = Owning("a", 1001, "b", 1002, "c", 1101))
            {
                GameObject list = DlgMgr.Instance.ShowDlg("DlgHeroList", DlgGroup.Middle);
                list.GetComponent<DlgHeroList>().SetData();
                Transform content = Get<Transform>(list, "tsContent");
                Assert.Equal(3, content.childCount);
                // Level, then rank, both highest first.
                Assert.Equal("b", content.GetChild(0).GetComponent<HeroItemCtrl>().heroToken);

                Get<Transform>(list, "goFilter").GetChild(2).GetComponent<Toggle>().isOn = true;
                Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(content.GetComponentsInChildren<HeroItemCtrl>(true),
                    t => t.gameObject.activeSelf));
            }
        }

        [Fact]
        public void OnlyMatchingHeroesFillTheSlotsAndAnOpenSlotOrAMaxRankHeroSendsNothing()
        {
            using (Client g = Owning("a", 1001, "c", 1101, "d", 1002))
            {
                GameObject rankUp = OpenRankUp();
                // 1002 is the top of its group.
                Assert.Equal(HeroItemState.RankMax, Tile(rankUp, "d").State);
                Pick(Tile(rankUp, "d"));
                Assert.False(Get<Transform>(rankUp, "MainPoint").gameObject.activeSelf);

                Pick(Tile(rankUp, "a"));
                Pick(Tile(rankUp, "c"));
                Assert.Equal(HeroItemState.Locked, Tile(rankUp, "c").State);
                Click(rankUp, "RankUpBtn");
                g.Net.Run(0.2);
                Assert.Null(Screens.Find("HeroRankUpTipDlg"));

                // By camp (rule 2#1#1) the other group's hero of camp 1 is a material.
                ConfigMgr.Instance.GetHeroInfo(1101).camp = 1;
                ConfigMgr.Instance.GetRankInfo(1).ordinary_required = "2#1#1";
                Pick(Tile(rankUp, "a"));
                Pick(Tile(rankUp, "a"));
                Assert.Equal(HeroItemState.UpArrow, Tile(rankUp, "c").State);
                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_HERO_UPGRADE);
            }
        }

        /// <summary>Five blue copies (hero 1003, rank 3), whose group holds hero 1004 one rank up.</summary>
        static Client Blues()
        {
            return Owning("x1", 1003, "x2", 1003, "x3", 1003, "x4", 1003, "x5", 1003);
        }

        [Fact]
        public void QuickRankUpSendsTheCheckedBatchesAndShowsTheRewards()
        {
            using (Client g = Blues())
            {
                g.Reply = (id, a) => new Dbase("result", new List<Dbase> { new Dbase("type", 1, "num", 100, "para", 0) });
                Click(OpenRankUp(), "RankUpFastBtn");
                GameObject fast = Screens.Find("HeroRankUpFastDlg");
                Click(fast, "ConfirmBtn");

                List<Dbase> batches = g.Sent(MsgID.CMD_HERO_BATCHUPGRADE).QueryList<Dbase>("lst");
                Assert.Single(batches);
                Assert.Equal(2, batches[0].QueryString("mats").Split('&').Length);
                Assert.DoesNotContain(batches[0].QueryString("token"), batches[0].QueryString("mats"));
                Assert.False(fast.activeSelf);
                Assert.Equal(1, Get<Transform>(Screens.Find("BonusDlg"), "Lst").childCount);
            }
        }

        [Fact]
        public void AnUncheckedBatchIsNotSent()
        {
            using (Client g = Blues())
            {
                Click(OpenRankUp(), "RankUpFastBtn");
                GameObject fast = Screens.Find("HeroRankUpFastDlg");
                Transform rows = Get<Transform>(fast, "Lst");
                Assert.Equal(1, rows.childCount);
                Click(rows.GetChild(0).gameObject, "CheckBtn");
                Click(fast, "ConfirmBtn");
                g.Net.Run(0.2);

                Assert.True(fast.activeSelf);
                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_HERO_BATCHUPGRADE);
            }
        }
    }
}
