/*
 * Drives the skill tree screens on a logged-in Client: PutScreens places the tree, unlock, unlock
 * tip, skill info, skill list and learn tip dialogs, Open sets which floors are open and whether
 * condition 1 is met, and each test clicks through to a request and checks its args, the next
 * dialog and the player data left by the reply. A test sets Reply before the click that sends its
 * request, since the server calls whatever Reply holds when the request arrives.
 */
using Game.Config;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    [Collection("Engine")]
    public class SkillTreeTests
    {
        static GameObject SkillIcon()
        {
            // Off keeps the red point inactive when parented; the list test expects it on for the
            // skill whose IsCheck is cleared.
            return D("icon", typeof(SkillItemCtrl), I("head"), B("frame"), T("level"), Off(N("redpoint")));
        }

        static GameObject SkillItem(string name)
        {
            return D(name, typeof(SkillTreeItem), SkillIcon(), T("skillname"), T("skilltip"), N("dark"), N("redpoint"));
        }

        /// <summary>
        /// A floor row of the tree; in the unlock dialogs the same script sits on the skill list,
        /// with no activate button.
        /// </summary>
        static GameObject Floor(string name, bool tree)
        {
            if (!tree)
                return D(name, typeof(SkillTreeFloor), SkillItem("item"), N("container"));
            return D(name, typeof(SkillTreeFloor), SkillItem("item"), N("container"), Off(B("btnactivate")), Off(B("lockicon")), N("downicon"));
        }

        internal static void PutScreens()
        {
            Put("SkillTree", D("SkillTree", typeof(SkillTreeDlg), B("btnInfo"), B("btnBack"), B("btnPlan"), N("tfContent"), Floor("floorItem", true)));
            Put("SkillUnlockDlg", D("SkillUnlockDlg", typeof(SkillUnlockDlg), N("conditionItem", T("Desc"), N("Sign")), N("conditionContainer"), N("unlockTip"),
                Floor("skillList", false), N("bonusList"), B("btnUnlock", typeof(TweenScale), T("Text")), B("btnCancel")));
            // Must run before the tip is built: Resources.Load below reads the Ctrl/BonusItem
            // placed here.
            Prefabs.Bonus();
            // The tip lists the floor's rewards as copies of a hidden reward tile (Ctrl/BonusItem) it holds.
            GameObject tip = D("SkillUnlockTipDlg", typeof(SkillUnlockTipDlg), T("goTitle"), Floor("skillList", false), I("imgBg"), N("bonusList"));
            // Instantiate names the copy with a (Clone) suffix, so it is renamed for the Find
            // below and the path given to Name.
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem"), tip.transform).name = "bonusItem";
            tip.transform.Find("bonusItem").gameObject.SetActive(false);
            // D listed the tip's children before the tile was added, so Name adds it to the
            // UICtrlPair as bonusItem.
            Put("SkillUnlockTipDlg", Name(tip, "bonusItem", "bonusItem"));
            Put("CommonInfo/DlgSkillInfo", D("DlgSkillInfo", typeof(DlgSkillInfo), T("name"), T("rank"), SkillIcon(), T("cost"), T("level"), T("type"), T("pattack"), T("pagi"),
                T("pstr"), T("pmag"), T("desc"), T("guide"), N("taglist"), B("btntakeoff"), B("btnreplace"), B("btnclose"), B("btnlearn"), B("btnitem"), B("btnPractice"),
                T("materialnum"), I("materialimage"), I("materialframe"), N("learnedpanel"), N("unlearnedpanel"), N("goPreview"), N("goSign"), N("bg")));
            Put("SkillListDlg", D("SkillListDlg", typeof(SkillListDlg), N("tfContainer"), B("btnBack")));
            // The tree's icon layout is placed as Ctrl/SkillItem, not Prefabs.SkillItem, so these
            // icons have no cost or cata child.
            Put("Ctrl/SkillItem", SkillIcon());
            Put("SkillLearnTipDlg", D("SkillLearnTipDlg", typeof(SkillLearnTipDlg), I("imgBg"), SkillItem("skillItem"), T("txtProp")));
        }

        /// <summary>
        /// Floor 1 (skill groups 20, 21) is open; floor 2 (group 22) waits above it and needs
        /// condition 1, floor 3 (group 23) needs floor 2 first.
        /// </summary>
        static Client Open(int cond1)
        {
            Client g = new Client();
            PutScreens();
            // Floor 1 is open (1), floors 2 and 3 closed (0); cond holds condition 0 as 0 and
            // condition 1 as cond1, so Open(1) meets floor 2's condition and Open(0) does not.
            g.Give("growP", new Dbase("skf", new Dbase("1", 1, "2", 0, "3", 0), "cond", new[] { 0, cond1 }));
            return g;
        }

        static GameObject ShowTree()
        {
            GameObject tree = DlgMgr.Instance.ShowDlg("SkillTree");
            tree.GetComponent<SkillTreeDlg>().SetData();
            return tree;
        }

        static GameObject FloorRow(GameObject tree, int floor)
        {
            // Floors count from 1 and rows from 0: floor 2 is child 1.
            return Get<Transform>(tree, "tfContent").GetChild(floor - 1).gameObject;
        }

        [Fact]
        public void TheNextFloorIsUnlockedFromItsActivateButton()
        {
            using (Client g = Open(1))
            {
                // Only the activate request gets a reply of its own, a growP update that opens
                // floor 2; other ids get null, the server's empty success.
                g.Reply = (id, a) => id == MsgID.CMD_SKILL_ACTIVATEFLOOR ? Client.Update("growP", new Dbase("skf", new Dbase("1", 1, "2", 1, "3", 0))) : null;
                GameObject tree = ShowTree();
                Click(FloorRow(tree, 2), "btnactivate");
                GameObject unlock = DlgMgr.Instance.FindDlg("SkillUnlockDlg");
                Click(unlock, "btnUnlock");

                // Sent also runs frames for the reply, so the growP update has reached the player
                // before the checks below.
                Assert.Equal(2, g.Sent(MsgID.CMD_SKILL_ACTIVATEFLOOR).QueryInt("fr"));
                Assert.False(unlock.activeSelf);
                GameObject tip = DlgMgr.Instance.FindDlg("SkillUnlockTipDlg");
                Assert.True(tip.activeSelf);
                Assert.Equal(1, g.Player.GrowProfile.GetSkillFloor(2));
                // Floor 2's reward (7001): 100 money, then one item 3002.
                Transform bonus = Get<Transform>(tip, "bonusList");
                Assert.Equal(2, bonus.childCount);
                // Each tile carries Coin, Hero, Item and Equip children; the checks read Coin in
                // the first tile and Item in the second.
                GameObject coin = bonus.GetChild(0).Find("Coin").gameObject, item = bonus.GetChild(1).Find("Item").gameObject;
                Assert.True(coin.activeSelf);
                Assert.Equal("100", Get<Text>(coin, "CntTxt").text);
                Assert.True(item.activeSelf);
                Assert.Equal("1", Get<Text>(item, "CntTxt").text);
            }
        }

        [Fact]
        public void ASkillOfAnOpenFloorIsLearnedFromItsInfoDialog()
        {
            using (Client g = Open(1))
            {
                GameObject tree = ShowTree();
                // The first skill in floor 1's container belongs to group 20, the sk the learn
                // request carries.
                GameObject skill = Get<Transform>(FloorRow(tree, 1), "container").GetChild(0).gameObject;
                Click(Get<SkillItemCtrl>(skill, "icon").gameObject, "frame");
                Click(DlgMgr.Instance.FindDlg("CommonInfo/DlgSkillInfo"), "btnlearn");

                Assert.Equal(20, g.Sent(MsgID.CMD_SKILL_LEARN).QueryInt("sk"));
                GameObject tip = DlgMgr.Instance.FindDlg("SkillLearnTipDlg");
                Assert.True(tip.activeSelf);
                // The expected text comes from the loaded tables, the reward_desc of skill 2001.
                Assert.Equal(ConfigMgr.Instance.GetSkillInfo(2001).reward_desc, Get<Text>(tip, "txtProp").text);
            }
        }

        [Fact]
        public void OnlyTheFloorAboveTheOpenOnesOffersUnlockingAndOnlyWithItsConditionsMet()
        {
            using (Client g = Open(0))
            {
                GameObject tree = ShowTree();
                // Floor 1 is open, so it offers no activate; floor 2 is the next one up; floor 3
                // lies above a closed floor, so only its lock icon shows.
                Assert.False(Get<Button>(FloorRow(tree, 1), "btnactivate").gameObject.activeSelf);
                Assert.True(Get<Button>(FloorRow(tree, 2), "btnactivate").gameObject.activeSelf);
                Assert.False(Get<Button>(FloorRow(tree, 3), "btnactivate").gameObject.activeSelf);
                Assert.True(Get<Button>(FloorRow(tree, 3), "lockicon").gameObject.activeSelf);

                Click(FloorRow(tree, 2), "btnactivate");
                GameObject unlock = DlgMgr.Instance.FindDlg("SkillUnlockDlg");
                // With condition 1 unmet, btnUnlock stays visible but cannot be pressed, and
                // unlockTip is shown.
                Assert.False(Get<Button>(unlock, "btnUnlock").interactable);
                Assert.True(unlock.GetComponent<UICtrlPair>().GetCtrl("unlockTip").activeSelf);

                // The lock icon of floor 3 refills the same dialog held in unlock, so the checks
                // below read the new floor.
                Click(FloorRow(tree, 3), "lockicon");
                // For a floor above a closed one the button is hidden outright, not just disabled.
                Assert.False(Get<Button>(unlock, "btnUnlock").gameObject.activeSelf);
                // Floor 3 has no conditions: the tip left over from floor 2 is gone.
                Assert.False(unlock.GetComponent<UICtrlPair>().GetCtrl("unlockTip").activeSelf);
            }
        }

        [Fact]
        public void ARefusedUnlockKeepsTheDialogAndShowsTheServersWord()
        {
            using (Client g = Open(1))
            {
                // Every request fails with this message, the activate request included.
                g.Reply = (id, a) => RpcResponseUtil.CommonError("not yet");
                Click(FloorRow(ShowTree(), 2), "btnactivate");
                GameObject unlock = DlgMgr.Instance.FindDlg("SkillUnlockDlg");
                Click(unlock, "btnUnlock");
                // The args are not needed; the call waits until the request and its error reply
                // have been handled.
                g.Sent(MsgID.CMD_SKILL_ACTIVATEFLOOR);

                Assert.True(unlock.activeSelf);
                Assert.Equal("not yet", g.Tip);
                Assert.Equal(0, g.Player.GrowProfile.GetSkillFloor(2));
            }
        }
    
        [Fact]
        public void TheSkillListShowsTheOwnSkillsAndANewOneUntilItIsOpened()
        {
            using (Client g = Open(1))
            {
                // Three skills are owned: k1 of group 21, k2 of group 20, and k3 of group 22
                // marked priv.
                g.Give("skillP", new Dbase("k1", new Dbase("token", "k1", "gid", 21, "lvl", 1), "k2", new Dbase("token", "k2", "gid", 20, "lvl", 1),
                    "k3", new Dbase("token", "k3", "gid", 22, "lvl", 1, "priv", true)));
                ((DraroTia.Skill)g.Player.SkillMgr.Query("k1")).IsCheck = false;
                GameObject dlg = DlgMgr.Instance.ShowDlg("SkillListDlg");
                dlg.GetComponent<SkillListDlg>().SetData();
                SkillItemCtrl[] items = Get<Transform>(dlg, "tfContainer").GetComponentsInChildren<SkillItemCtrl>();
                // Only k2 and k1 are listed, k2 first; k3 has no entry.
                Assert.Equal(new[] { "k2", "k1" }, System.Array.ConvertAll(items, i => i.skillToken));
                // items[1] is k1, whose IsCheck was cleared above, so its red point is on.
                GameObject fresh = items[1].gameObject;
                Assert.True(fresh.GetComponent<UICtrlPair>().GetCtrl("redpoint").activeSelf);

                Click(fresh, "frame");
                Assert.False(fresh.GetComponent<UICtrlPair>().GetCtrl("redpoint").activeSelf);
                Assert.True(DlgMgr.Instance.FindDlg("CommonInfo/DlgSkillInfo").activeSelf);
            }
        }
    }
}
