/*
 * Drives the hero tab's equipment screens through the Screens and Ui helpers: a Client logs in
 * with chosen items, a press or click is made, and each test checks the request sent and how the
 * screen redraws from the canned answer set in Reply. Wearing puts item e1 on hero h0 in slot 1
 * and adds the free items, given as groups of three values. OpenEnhance goes from the slot to the
 * item details and then through the upgrade button to the enhance dialog. The enhance tests trace
 * the gold and exp text as materials are picked by hand or by quick select, and check that an item
 * at its cap takes nothing.
 */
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
    /// Equipment slots of the hero tab: wear from the picker, take off from the item's details,
    /// and enhance with materials.
    /// </summary>
    [Collection("Engine")]
    public class EquipTests
    {
        /// <summary>
        /// Slots count from 1 here, matching the index sent in CMD_HERO_SETEQUIP.
        /// </summary>
        static Transform Slot(GameObject info, int index)
        {
            return Screens.Part(info, "heroequip", "e" + index).transform;
        }

        /// <summary>h0 wears e1 (item 3001, enhance level lvl) in slot 1; the others lie free.</summary>
        static Client Wearing(int lvl, params object[] free)
        {
            Dbase items = Screens.Items(free);
            items.Add("e1", Worn(lvl));
            return Screens.Login("stuffP", items, "heroP", Screens.Role(new Dbase("1", "e1")));
        }

        static Dbase Worn(int lvl)
        {
            return new Dbase("token", "e1", "id", 3001, "lvl", lvl, "count", 1, "htoken", "h0");
        }

        static GameObject OpenEnhance()
        {
            Screens.Press(Slot(Screens.ShowHeroInfo(), 1));
            Click(Screens.Find("CommonInfo/DlgEquipInfo"), "btnupgrade");
            return Screens.Find("EnhanceDlg");
        }

        static GameObject Material(GameObject dlg, string token)
        {
            // Gives null when no material in the list carries the token.
            foreach (StuffItemCtrl item in Get<Transform>(dlg, "matlist").GetComponentsInChildren<StuffItemCtrl>())
                if (item.stuffToken == token)
                    return item.gameObject;
            return null;
        }

        [Fact]
        public void AnEmptySlotOpensThePickerAndWearingSendsSetEquip()
        {
            using (Client g = Screens.Login("stuffP", Screens.Items("e1", 3001, 0, "e2", 3003, 0)))
            {
                // Every request is answered with a hero update that puts e1 in slot 1, which the
                // slot then redraws from.
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase("1", "e1")));
                Transform slot = Slot(Screens.ShowHeroInfo(), 1);
                Screens.Press(slot);

                GameObject picker = Screens.Find("Hero/DlgSelectEquip");
                Transform list = Get<Transform>(picker, "container");
                // Two items are free, but only one is offered for slot 1.
                Assert.Equal(1, list.childCount);
                Click(list.GetChild(0).gameObject, "btnwear");

                Dbase args = g.Sent(MsgID.CMD_HERO_SETEQUIP);
                Assert.Equal("h0", args.QueryString("htoken"));
                Assert.Equal(1, args.QueryInt("index"));
                Assert.Equal("e1", args.QueryString("etoken"));
                Assert.False(picker.activeSelf);
                Assert.True(slot.Find("equip").gameObject.activeSelf);
                Assert.Equal("e1", slot.Find("equip").GetComponent<StuffItemCtrl>().stuffToken);
            }
        }

        [Fact]
        public void ARefusedWearShowsTheReasonAndTheSlotStaysEmpty()
        {
            using (Client g = Screens.Login("stuffP", Screens.Items("e1", 3001, 0)))
            {
                g.Reply = (id, a) => RpcResponseUtil.CommonError("slot busy");
                Transform slot = Slot(Screens.ShowHeroInfo(), 1);
                Screens.Press(slot);
                Click(Get<Transform>(Screens.Find("Hero/DlgSelectEquip"), "container").GetChild(0).gameObject, "btnwear");
                // The request still goes out; the refusal text then lands in the message box and
                // the slot stays empty.
                g.Sent(MsgID.CMD_HERO_SETEQUIP);

                Assert.Equal("slot busy", g.Box);
                Assert.False(slot.Find("equip").gameObject.activeSelf);
            }
        }

        [Fact]
        public void AWornItemIsTakenOffFromItsDetails()
        {
            using (Client g = Wearing(0))
            {
                // The take-off reply is the role hero with an empty equip record.
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase()));
                Transform slot = Slot(Screens.ShowHeroInfo(), 1);
                Assert.True(slot.Find("equip").gameObject.activeSelf);
                Screens.Press(slot);
                Click(Screens.Find("CommonInfo/DlgEquipInfo"), "btntakeoff");

                Dbase args = g.Sent(MsgID.CMD_HERO_TAKEOFFEQUIP);
                Assert.Equal("h0", args.QueryString("token"));
                Assert.Equal(1, args.QueryInt("index"));
                Assert.False(slot.Find("equip").gameObject.activeSelf);
            }
        }

        [Fact]
        public void EnhancingSendsTheChosenMaterialsAndRedrawsFromTheReply()
        {
            using (Client g = Wearing(0, "m1", 3003, 0, "m2", 3003, 0))
            {
                // The reply raises e1 to level 1 and deletes both materials, and the dialog
                // redraws from it.
                g.Reply = (id, a) => Client.Update("stuffP", new Dbase("e1", Worn(1), "m1", null, "m2", null));
                GameObject dlg = OpenEnhance();
                Click(Material(dlg, "m1"), "frame");
                Click(Material(dlg, "m2"), "frame");
                // Each material is worth 5 exp (equip_enhance), grade 1 needs 10, 10 gold an exp.
                Assert.Equal("100/1000", Get<Text>(dlg, "money").text);
                Assert.Equal("0 / 20", Get<Text>(dlg, "progressTxt").text);
                Click(dlg, "btnenhance");

                Dbase args = g.Sent(MsgID.CMD_EQUIP_ENHANCE);
                Assert.Equal("e1", args.QueryString("etoken"));
                // Material tokens are joined with & in the order they were clicked.
                Assert.Equal("m1&m2", args.QueryString("mat"));
                Assert.Equal("1", Screens.Part(dlg, "nowstar", "num").GetComponent<Text>().text);
                // Gold stays at 1000 because the reply does not touch it; the selection cost drops
                // back to 0.
                Assert.Equal("0/1000", Get<Text>(dlg, "money").text);
            }
        }

        static int Selected(GameObject dlg)
        {
            int n = 0;
            foreach (StuffItemCtrl item in Get<Transform>(dlg, "matlist").GetComponentsInChildren<StuffItemCtrl>())
                n += item.IsSelected ? 1 : 0;
            return n;
        }

        [Fact]
        public void QuickSelectTakesMaterialsUntilTheNextLevelOrWhileTheGoldLasts()
        {
            using (Client g = Wearing(0, "m1", 3003, 0, "m2", 3003, 0, "m3", 3003, 0))
            {
                GameObject dlg = OpenEnhance();
                Click(dlg, "btnquickselect");
                // Two materials at 5 exp each reach the 10 needed, so the third is left; 10 exp at
                // 10 gold each shows 100.
                Assert.Equal(2, Selected(dlg));
                Assert.Equal("100/1000", Get<Text>(dlg, "money").text);

                // The material that would cost all the gold (60) is left.
                g.Give("playerP", new Dbase("money", 60));
                Click(dlg, "btnquickselect");
                // One material costs 50 of the 60 gold.
                Assert.Equal(1, Selected(dlg));
                Assert.Equal("50/60", Get<Text>(dlg, "money").text);
            }
        }

        [Fact]
        public void AnItemAtItsEnhanceCapTakesNoMaterial()
        {
            using (Client g = Wearing(3, "m1", 3003, 0))
            {
                GameObject dlg = OpenEnhance();
                Click(Material(dlg, "m1"), "frame");
                Click(dlg, "btnquickselect");
                Click(dlg, "btnenhance");
                // Lets pending network work run, so an enhance request would show up in Requests
                // if one had been sent.
                g.Net.Run(0.2);

                Assert.Equal(0, Selected(dlg));
                // At level 3 of 3, the material click, quick select and enhance all leave the
                // selection and the level as they were.
                Assert.Equal("3/3", Screens.Part(dlg, "nowstar", "num").GetComponent<Text>().text);
                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_EQUIP_ENHANCE);
            }
        }
    }
}
