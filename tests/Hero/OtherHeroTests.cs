/*
 * Builds the other-player hero screen from parts, fills it with another player's data, and checks
 * the text shown, the item and skills placed in their slots, and that their detail dialogs open
 * without the take-off and replace buttons.
 */
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.HeroScreens
{
    [Collection("Engine")]
    public class OtherHeroTests
    {
        static GameObject Screen()
        {
            // Besides these, eight equipment slots tf1 to tf8 and one text part for each shown
            // field are added below.
            object[] parts = { typeof(DlgOtherHeroInfo), I("imgHero"), I("imgCombol1"), I("imgCombol2"), B("btnFight"), B("btnBack"), N("tfS1"), N("tfS2"), N("tfS3") };
            System.Collections.Generic.List<object> all = new System.Collections.Generic.List<object>(parts);
            for (int i = 1; i <= 8; i++)
                all.Add(N("tf" + i));
            foreach (string t in new[] { "txtNeili", "txtName", "txtAge", "txtForce", "txtSC1", "txtSC2", "txtNlExp", "txtQixue", "txtGongji", "txtFangyu",
                "txtXiangong", "txtBing", "txtDian", "txtHuo" })
                all.Add(T(t));
            return D("DlgOtherHeroInfo", all.ToArray());
        }

        [Fact]
        public void AnotherPlayersHeroShowsItsStatsEquipmentAndSkills()
        {
            using (Client g = Screens.Login())
            {
                Put("DlgOtherHeroInfo", Screen());
                GameObject dlg = DlgMgr.Instance.ShowDlg("DlgOtherHeroInfo");
                // Numeric keys such as 1 map an item subtype to an item id, and s1 and s2 give
                // skill ids; s3 is absent.
                dlg.GetComponent<DlgOtherHeroInfo>().SetData(new Dbase("guid", "p2", "name", "Rival", "age", 18, "nl", 1, "qx", 900, "gj", 80,
                    "1", 3001, "level1", 2, "s1", 2001, "s2", 2101));

                Assert.Equal("Rival", Get<Text>(dlg, "txtName").text);
                Assert.Equal("Age 18", Get<Text>(dlg, "txtAge").text);
                Assert.Equal("900", Get<Text>(dlg, "txtQixue").text);
                Assert.Equal("80", Get<Text>(dlg, "txtGongji").text);
                // Subtype 1 (weapon) sits in the second slot; empty subtypes leave theirs empty.
                StuffItemCtrl weapon = Get<Transform>(dlg, "tf2").GetComponentInChildren<StuffItemCtrl>();
                Assert.Equal(3001, weapon.stuffID);
                Assert.Equal(0, Get<Transform>(dlg, "tf1").childCount);
                Assert.Equal(0, Get<Transform>(dlg, "tfS3").childCount);

                // Their details open read-only.
                Click(weapon.gameObject, "frame");
                GameObject info = Screens.Find("CommonInfo/DlgEquipInfo");
                Assert.True(info.activeSelf);
                Assert.False(Get<Button>(info, "btntakeoff").gameObject.activeSelf);
                Click(Get<Transform>(dlg, "tfS1").GetChild(0).gameObject, "frame");
                GameObject skill = Screens.Find("CommonInfo/DlgSkillInfo");
                Assert.True(skill.activeSelf);
                Assert.False(Get<Button>(skill, "btnreplace").gameObject.activeSelf);
            }
        }
    }
}
