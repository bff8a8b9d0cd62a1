using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Map.Ui;

namespace Tests.Map
{
    /// <summary>A trial grid opens its trial, which stays closed until the chosen skills meet it.</summary>
    [Collection("Engine")]
    public class TrialTests
    {
        static GameObject Slot(string name)
        {
            GameObject btn = B("btn")[0];
            N("redpoint").transform.SetParent(btn.transform, false);
            return N(name, D("s", N("head", typeof(Image)), B("frame"), T("level", "cost"), N("redpoint"), N("cata", typeof(Image)), typeof(SkillItemCtrl)), btn);
        }

        [Fact]
        public void TrialGridShowsItsTrialClosedWithoutSkills()
        {
            using (Client g = StageTests.Fighter())
            {
                g.Give("playerP", new Dbase("cls", new Dbase("10105", 1)));
                GameObject confirm = B("ConfirmBtn")[0];
                confirm.AddComponent<TweenScale>();
                Put("TrialDlg", D("TrialDlg", T("TitleTxt", "descTxt", "QualityTxt", "ProbTxt2", "ProbTxt3", "txtTimes", "QText"),
                    N("Quality", typeof(Image)), N("QualityCheck", typeof(Image)), N("ProbCheck2", typeof(Image)), N("ProbCheck3", typeof(Image)),
                    N("BonusLst"), N("CategoryLst"), N("Prob2"), N("Prob3"), D("CategoryItem", N("Check", typeof(Image)), typeof(Image)), N("Complete"), N("goRefreshTime"),
                    D("Skill", Slot("s1"), Slot("s2"), Slot("s3"), N("imgcombo12", typeof(Image)), N("imgcombo23", typeof(Image)), T("txtcombo12", "txtcombo23"), typeof(TrialSkillPanel)),
                    B("InfoBtn", "ClearBtn", "BackBtn", "btnGift", "btnRank"), confirm, typeof(TrialDlg)));

                ExploreMgr.Instance.ExploreCell(10105);
                GameObject dlg = DlgMgr.Instance.FindDlg("TrialDlg");
                Assert.True(dlg.activeSelf);
                Assert.Equal(2, Get<Transform>(dlg, "CategoryLst").childCount);
                // One skill of the required rank is needed; with none the trial cannot be confirmed.
                Assert.Equal("0/1", Get<Text>(dlg, "QualityTxt").text);
                Assert.False(Get<Button>(dlg, "ConfirmBtn").image.raycastTarget);
            }
        }
    }
}
