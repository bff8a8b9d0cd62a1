/*
 * Tests the technique list and the technique dialog for technique 1 against the shipped tables.
 * Open sets the technique's progress along with 5 technique points, condition 1 met and one
 * scroll. ShowList and ShowGongfa open and fill the two dialogs, and Shown reads whether a named
 * control is active. Progress 0 offers activation and 1 offers an upgrade costing points. Progress
 * 2 offers a breakout costing a scroll, and 3 offers no action. Replies either advance progress
 * through Client.Update or refuse with CommonError.
 */
using System.Collections.Generic;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    /// <summary>
    /// Technique 1 of the shipped tables: point 1 (floor 0) activates it for one scroll (item
    /// 3201), point 2 costs a technique point, point 3 (a key point) a scroll again.
    /// </summary>
    [Collection("Engine")]
    public class GongfaTests
    {
        internal static void PutScreens()
        {
            List<object> tiers = new List<object>();
            // Eight tiers, each a List and Title pair, under tfList.
            for (int i = 1; i <= 8; i++)
            {
                tiers.Add(N("List" + i));
                tiers.Add(N("Title" + i));
            }
            GameObject item = D("goItem", typeof(GongfaItem), B("goActive"), T("txtName_Active"), N("goFullTip"), N("sdProgress", typeof(Slider)), T("txtProgress"),
                B("goInactive"), T("txtName_Inactive"), N("goActivateTip"), N("goInactiveTip"));
            Put("GongfaListDlg", D("GongfaListDlg", typeof(GongfaListDlg), typeof(ScrollRect), T("txtGFPoint"), N("tfList", tiers.ToArray()), item,
                B("btnInfo"), B("btnBack"), B("btnGift"), T("txtScore")));

            List<object> nodes = new List<object>();
            // Eleven node items under tfNodes, each with its three state backgrounds and a
            // description.
            for (int i = 1; i <= 11; i++)
                nodes.Add(D("Node" + i, typeof(GongfaNodeItem), N("goInactiveBg"), N("goDoingBg"), N("goDoneBg"), T("txtDesc")));
            Put("GongfaDlg", D("GongfaDlg", typeof(GongfaDlg), T("txtName"), T("txtScore"), N("tfKeyList"), N("goKeyItem", T("Prop")), N("goCondition"),
                N("tfConditonList"), N("goConditionItem", T("Desc"), N("Sign")), N("goProgress"), N("tfNodes", nodes.ToArray()), T("txtProgress"), N("goRequire"),
                I("imgMaterial"), I("imgFrame"), T("txtCount"), B("btnActivate"), B("btnUpgrade"), B("btnBreakout"), B("btnReturn"), B("btnBack")));
            Put("GongfaUpgradeTipDlg", D("GongfaUpgradeTipDlg", typeof(GongfaUpgradeTipDlg), N("goTitle"), T("txtName"), T("txtDesc"), I("imgBg")));
        }

        /// <summary>
        /// The player at this progress of technique 1, with condition 1 met, 5 technique points
        /// and one scroll.
        /// </summary>
        static Client Open(int progress)
        {
            Client g = new Client();
            PutScreens();
            // gf maps technique id to progress; gfp is the technique point count; cond index 1
            // marks condition 1 met.
            g.Give("growP", new Dbase("gf", new Dbase("1", progress), "gfp", 5, "cond", new int[] { 0, 1 }));
            g.Give("stuffP", new Dbase("s1", new Dbase("token", "s1", "id", 3201, "count", 1)));
            return g;
        }

        static GameObject ShowList()
        {
            GameObject list = DlgMgr.Instance.ShowDlg("GongfaListDlg");
            list.GetComponent<GongfaListDlg>().SetData();
            return list;
        }

        static GameObject Item(GameObject list)
        {
            return list.GetComponentInChildren<GongfaItem>().gameObject;
        }

        static GameObject ShowGongfa()
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("GongfaDlg");
            dlg.GetComponent<GongfaDlg>().SetData(1);
            return dlg;
        }

        /// <summary>
        /// Looks the control up by name through the dialog's UICtrlPair and reports whether it is
        /// active itself.
        /// </summary>
        static bool Shown(GameObject dlg, string ctrl)
        {
            return dlg.GetComponent<UICtrlPair>().GetCtrl(ctrl).activeSelf;
        }

        [Fact]
        public void ATechniqueIsActivatedFromItsDialogAndTheKeyEffectIsShown()
        {
            using (Client g = Open(0))
            {
                g.Reply = (id, a) => Client.Update("growP", new Dbase("gf", new Dbase("1", 1)));
                GameObject list = ShowList();
                // At progress 0 the row shows as inactive with the activation hint.
                Assert.True(Shown(Item(list), "goActivateTip"));
                Click(Item(list), "goInactive");
                GameObject dlg = DlgMgr.Instance.FindDlg("GongfaDlg");
                // Activation costs one scroll and the player holds one, so the count reads 1 / 1.
                Assert.Equal("1 / 1", Get<Text>(dlg, "txtCount").text);
                // The reply raises progress to 1, which refreshes both the open dialog and the
                // list row.
                Click(dlg, "btnActivate");

                Assert.Equal(1, g.Sent(MsgID.CMD_GONGFA_ACTIVATE).QueryInt("gfid"));
                GameObject tip = DlgMgr.Instance.FindDlg("GongfaUpgradeTipDlg");
                Assert.True(tip.activeSelf);
                // The upgrade tip includes key point 2's effect text.
                Assert.Contains(Game.Config.ConfigMgr.Instance.GetGongfaKeyPInfo(2).effect_desc, Get<Text>(tip, "txtDesc").text);
                Assert.True(Shown(dlg, "btnUpgrade"));
                // Point 2 is next now, so the count shows the 5 technique points against a cost of
                // 1.
                Assert.Equal("5 / 1", Get<Text>(dlg, "txtCount").text);
                Assert.True(Shown(Item(list), "goActive"));
            }
        }

        [Fact]
        public void TheNextPointDecidesTheButtonAndWhatItCosts()
        {
            using (Client g = Open(2))
            {
                // gfp is zeroed before the dialog opens; at progress 2 the next step is a breakout
                // paid with the one scroll.
                g.Give("growP", new Dbase("gfp", 0));
                GameObject dlg = ShowGongfa();
                Assert.True(Shown(dlg, "btnBreakout"));
                Assert.False(Shown(dlg, "btnUpgrade"));
                Assert.Equal("1 / 1", Get<Text>(dlg, "txtCount").text);

                g.Give("growP", new Dbase("gf", new Dbase("1", 1)));
                dlg = ShowGongfa();
                Assert.True(Shown(dlg, "btnUpgrade"));
                // No points against a cost of 1, so the held amount is shown in red.
                Assert.Equal("<color=red>0</color> / 1", Get<Text>(dlg, "txtCount").text);
                // Point 2 is next, so neither of floor 1's two points (2, 3) is reached yet.
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("GONGFADLG_209"), 1, 0, 2), Get<Text>(dlg, "txtProgress").text);

                // At progress 3 neither an action button nor the cost panel is shown.
                g.Give("growP", new Dbase("gf", new Dbase("1", 3)));
                dlg = ShowGongfa();
                Assert.False(Shown(dlg, "btnUpgrade") || Shown(dlg, "btnBreakout") || Shown(dlg, "btnActivate"));
                Assert.False(Shown(dlg, "goRequire"));
            }
        }

        [Fact]
        public void ARefusedStepShowsTheServersWordAndLeavesTheProgress()
        {
            using (Client g = Open(1))
            {
                g.Reply = (id, a) => RpcResponseUtil.CommonError("no points");
                // At progress 1 the upgrade button sends the same activate command used for
                // activation.
                Click(ShowGongfa(), "btnUpgrade");
                g.Sent(MsgID.CMD_GONGFA_ACTIVATE);

                Assert.Equal("no points", g.Tip);
                // After the refusal, progress stays at 1 and no upgrade tip opens.
                Assert.Equal(1, g.Player.GrowProfile.GetGongfaProgress(1));
                Assert.Null(DlgMgr.Instance.FindDlg("GongfaUpgradeTipDlg"));
            }
        }
    }
}
