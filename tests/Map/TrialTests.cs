/*
 * Opens trial grid 10105 with a hand-placed TrialDlg and checks when it may be confirmed.
 * QualityTxt counts the chosen skills of the required rank against the one needed, and ConfirmBtn
 * takes raycasts only once enough are chosen. The second test logs in with three owned skills and
 * wears one into each slot through the skill picker, then confirms. Request 3750 carries type 3,
 * the cell, the trial id and the chosen group ids in slot order. The reply clears the cell and
 * sends a bonus, which closes the dialog and shows one reward row.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>A trial grid opens its trial, which stays closed until the chosen skills meet it.</summary>
    [Collection("Engine")]
    public class TrialTests
    {
        /// <summary>
        /// One skill slot: a skill item named s, plus the btn that opens the skill picker, with its
        /// text and red point.
        /// </summary>
        static GameObject Slot(string name)
        {
            return N(name, Prefabs.SkillItem("s"), B("btn", T("Text"), N("redpoint")));
        }

        /// <summary>Places TrialDlg and opens the trial grid 10105 as the map does.</summary>
        static GameObject Open()
        {
            // Placed on each call, then the grid is explored as the map would; FindDlg returns
            // null if no dialog opened.
            Put("TrialDlg", D("TrialDlg", Texts("TitleTxt", "descTxt", "QualityTxt", "ProbTxt2", "ProbTxt3", "txtTimes", "QText"),
                N("Quality", typeof(Image)), N("QualityCheck", typeof(Image)), N("ProbCheck2", typeof(Image)), N("ProbCheck3", typeof(Image)),
                N("BonusLst"), N("CategoryLst"), N("Prob2"), N("Prob3"), D("CategoryItem", N("Check", typeof(Image)), typeof(Image)), N("Complete"), N("goRefreshTime"),
                D("Skill", Slot("s1"), Slot("s2"), Slot("s3"), N("imgcombo12", typeof(Image)), N("imgcombo23", typeof(Image)), Texts("txtcombo12", "txtcombo23"), typeof(TrialSkillPanel)),
                Buttons("InfoBtn", "ClearBtn", "BackBtn", "btnGift", "btnRank"), B("ConfirmBtn", T("Text"), typeof(TweenScale)), typeof(TrialDlg)));
            ExploreMgr.Instance.ExploreCell(10105);
            return DlgMgr.Instance.FindDlg("TrialDlg");
        }

        [Fact]
        public void TrialGridShowsItsTrialClosedWithoutSkills()
        {
            using (Client g = StageTests.Fighter())
            {
                // Cell 10105 holds progress 1, as for a grid just entered.
                g.Give("playerP", new Dbase("cls", new Dbase("10105", 1)));
                GameObject dlg = Open();
                Assert.True(dlg.activeSelf);
                Assert.Equal(2, Get<Transform>(dlg, "CategoryLst").childCount);
                // One skill of the required rank is needed; with none the trial cannot be confirmed.
                Assert.Equal("0/1", Get<Text>(dlg, "QualityTxt").text);
                // With raycastTarget false, the button's image receives no taps, so the trial
                // cannot be confirmed.
                Assert.False(Get<Button>(dlg, "ConfirmBtn").image.raycastTarget);
            }
        }

        [Fact]
        public void SkillsMeetingTheTrialConfirmItAndTheDoneGridCloses()
        {
            // Groups 20, 21 and 23: categories 1, 3 and 2, chaining 2 → 3 → 4 energy for both combo odds.
            Dbase skills = new Dbase();
            string[] tokens = { "k1", "k2", "k3" };
            int[] gids = { 20, 21, 23 };
            for (int i = 0; i < 3; i++)
                skills.Add(tokens[i], new Dbase("token", tokens[i], "gid", gids[i], "lvl", 1));
            using (Client g = HeroScreens.Screens.Login("skillP", skills, "playerP", new Dbase("cls", new Dbase("10105", 1))))
            {
                Screens.Battle();
                GameObject dlg = Open();
                // The player fills each slot from the skill picker it opens.
                for (int i = 0; i < 3; i++)
                {
                    // Slots s1 to s3 sit under Skill. The picker is looked up as
                    // Hero/DlgSelectSkill, and only the row whose skill token matches this slot's
                    // index is worn.
                    Get<Transform>(dlg, "Skill").Find("s" + (i + 1) + "/btn").GetComponent<Button>().onClick.Invoke();
                    foreach (DlgSelectSkill_Item row in DlgMgr.Instance.FindDlg("Hero/DlgSelectSkill").GetComponentsInChildren<DlgSelectSkill_Item>())
                        if (row.skill.Token == tokens[i])
                            Click(row.gameObject, "btnwear");
                }
                Assert.Equal("3/1", Get<Text>(dlg, "QualityTxt").text);
                Assert.True(Get<Button>(dlg, "ConfirmBtn").image.raycastTarget);

                // The server clears the grid and sends the trial's reward.
                g.Reply = (id, a) =>
                {
                    // Every request gets the same answer: cls 10105 set to 0, the passed value,
                    // plus one bonus built from 22, 1 and 3002.
                    Dbase r = Client.Update("playerP", new Dbase("cls", new Dbase("10105", 0)));
                    r.Add("bonusLst", new[] { BonusUtil.BuildBonus(22, 1, 3002) });
                    return r;
                };
                Click(dlg, "ConfirmBtn");
                Dbase sent = g.Sent(3750);
                Assert.Equal(3, sent.QueryInt("type"));
                Assert.Equal(10105, sent.QueryInt("cid"));
                Assert.Equal(1, sent.QueryInt("tid"));
                // The sent skills are the group ids in slot order: 20, 21, 23.
                Assert.Equal(gids, sent.QueryIntArray("skills"));
                Assert.False(dlg.activeSelf);
                Assert.Equal(1, Get<Transform>(DlgMgr.Instance.FindDlg("BonusDlg"), "Lst").childCount);
            }
        }
    }
}
