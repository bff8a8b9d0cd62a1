/*
 * Exercises ItemRankUpDlg with three stacks, s1, s2 and s3, of item 3004. A single rank-up picks a
 * main item and its material copies and then sends 3203. A batch rank-up goes through
 * ItemComposeQuicklyDlg and sends 3202. PutScreens registers the item cell, the dialog and its
 * success screen. Open shows the dialog, calls SetData(null, null) and runs a frame before the
 * cells are read. The scripted replies replace or remove stacks in stuffP, and the assertions
 * follow the dialog's redraw.
 */
using System.Collections.Generic;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// Equipment rank-up as DlgPractice's compose button opens it: three rusty swords (item 3004)
    /// make one iron sword (3001).
    /// </summary>
    [Collection("Engine")]
    public class RankUpTests
    {
        internal static void PutScreens()
        {
            Put("Ctrl/StuffItem", Prefabs.StuffItem());
            Put("Ctrl/ItemRankUp", D("ItemRankUp", typeof(RankUpItemCtrl), N("goBestQuality"), N("goYellowMark"), N("goGreenMark"), N("goGreenArrow"), N("goLock"), N("goPlus"),
                N("goRedPoint"), N("goEnhance", T("Text")), N("goDesc", T("Text")), N("goRank"), I("imgHead"), B("btnFrame")));
            List<object> parts = new List<object> { typeof(ItemRankUpDlg), N("goMainTip"), N("goMatTip"), N("tfMainStuff"), N("tfMatContent"), B("btnCompose", T("Text")),
                B("btnBatchCompose", T("Text")), B("btnBack"), B("btnInfo"), T("txtName"),
                N("Scroll", typeof(ScrollRect), N("tfAllContent", typeof(InfinityGridCtrl), typeof(GridLayoutGroup), typeof(ContentSizeFitter))) };
            foreach (string tg in new[] { "tgAll", "tgHj", "tgYf", "tgKz", "tgXz", "tgMfs", "tgWq", "tgYd", "tgJz" })
                parts.Add(N(tg, typeof(Toggle)));
            // tfAllContent sits under Scroll rather than directly under the root, so Name is also
            // given its nested path Scroll/tfAllContent.
            Put("ItemRankUpDlg", Name(D("ItemRankUpDlg", parts.ToArray()), "tfAllContent", "Scroll/tfAllContent"));
            Put("ItemRankUpSucDlg", D("ItemRankUpSucDlg", typeof(ItemRankUpSucDlg), N("tfOld"), N("tfNew"), N("tfItem"), N("tfPropContent"), T("txtOldRank"), T("txtNewRank"),
                I("imgRankIcon"), Off(N("goProp", T("NameTxt"), T("OldValTxt"), T("NewValTxt"))), I("BG")));
        }

        static GameObject Open()
        {
            PutScreens();
            GameObject dlg = DlgMgr.Instance.ShowDlg("ItemRankUpDlg");
            dlg.GetComponent<ItemRankUpDlg>().SetData(null, null);
            // One frame runs before returning, so callers read the grid after that frame has
            // passed.
            Engine.Frame();
            return dlg;
        }

        static RankUpItemCtrl[] Cells(GameObject dlg)
        {
            return Get<Transform>(dlg, "tfAllContent").GetComponentsInChildren<RankUpItemCtrl>();
        }

        [Fact]
        public void AMainItemAndItsCopiesAreMergedIntoTheNextRank()
        {
            using (Client g = Screens.Login("stuffP", Screens.Stuffs("s1", 3004, 1, "s2", 3004, 1, "s3", 3004, 1)))
            {
                GameObject dlg = Open();
                Button compose = Get<Button>(dlg, "btnCompose");
                RankUpItemCtrl[] cells = Cells(dlg);
                // One cell per stack: three stacks of 3004 give three cells.
                Assert.Equal(3, cells.Length);
                Click(cells[0].gameObject, "btnFrame");
                Click(cells[1].gameObject, "btnFrame");
                // With a main item and one material picked, compose stays disabled; the third pick
                // is what enables it.
                Assert.False(compose.interactable);
                // A frame runs before tfMatContent is counted, and by then it holds two children
                // after two picks.
                Engine.Frame();
                Assert.Equal(2, Get<Transform>(dlg, "tfMatContent").childCount);
                Click(cells[2].gameObject, "btnFrame");
                Assert.True(compose.interactable);

                // The first cell clicked becomes the main item, so its token must come back as
                // mainToken.
                string main = cells[0].token;
                g.Reply = (id, a) =>
                {
                    // The reply turns s1 into item 3001 and deletes s2 and s3, which leaves no
                    // 3004 cells to list.
                    Dbase r = Client.Update("stuffP", new Dbase("s1", new Dbase("token", "s1", "id", 3001, "count", 1), "s2", null, "s3", null));
                    r.Add("bonusLst", new List<Dbase>());
                    return r;
                };
                compose.onClick.Invoke();

                Dbase sent = g.Sent(3203);
                Assert.Equal(main, sent.QueryString("mainToken"));
                // matToken holds the other tokens joined by '&'. Adding the main token and sorting
                // checks that the three tokens together are exactly s1, s2 and s3, in any order.
                List<string> all = new List<string>(sent.QueryString("matToken").Split('&')) { main };
                all.Sort();
                Assert.Equal(new[] { "s1", "s2", "s3" }, all);
                Transform power = Get<Transform>(DlgMgr.Instance.FindDlg("ItemRankUpSucDlg"), "tfPropContent").GetChild(0);
                Assert.Equal("20", power.Find("NewValTxt").GetComponent<Text>().text);
                Assert.Empty(Cells(dlg));
            }
        }
        [Fact]
        public void TheTickedKindsAreMergedInABatch()
        {
            // Condition 2 met opens the batch compose (30901).
            using (Client g = Screens.Login("stuffP", Screens.Stuffs("s1", 3004, 1, "s2", 3004, 1, "s3", 3004, 1), "playerP", new Dbase("neili", 1), "growP", new Dbase("cond", new[] { 0, 1, 1 })))
            {
                List<object> quick = new List<object> { typeof(ItemComposeQuicklyDlg), B("btnGet", T("Text")), B("btnClose"), T("txtTip") };
                // The kind picker gets eight category toggles, tg0 to tg7.
                for (int i = 0; i < 8; i++)
                    quick.Add(N("tg" + i, typeof(Toggle)));
                Put("ItemComposeQuicklyDlg", D("ItemComposeQuicklyDlg", quick.ToArray()));
                Put("ItemRankUpQuickDlg", D("ItemRankUpQuickDlg", typeof(ItemRankUpQuickDlg), N("tfContainer"), B("btnBack")));
                Click(Open(), "btnBatchCompose");
                GameObject kinds = DlgMgr.Instance.FindDlg("ItemComposeQuicklyDlg");
                // Ticking tg0 alone is expected to go out as cate [1], so in this case toggle
                // index 0 maps to category 1.
                Get<Toggle>(kinds, "tg0").isOn = true;
                // The reply's single bonus, type 22 with para 3001, is what the batch result is
                // expected to list.
                g.Reply = (id, a) => new Dbase("bonusLst", new List<Dbase> { new Dbase("type", 22, "para", 3001, "num", 1) });
                Click(kinds, "btnGet");

                Assert.Equal(new List<int> { 1 }, g.Sent(3202).QueryIntList("cate"));
                Transform merged = Get<Transform>(DlgMgr.Instance.FindDlg("ItemRankUpQuickDlg"), "tfContainer");
                // Pumps until a tip appears before the result container's children are read.
                g.Net.Pump(() => g.Tip != null);
                StuffItemCtrl[] left = merged.GetComponentsInChildren<StuffItemCtrl>();
                // Exactly one StuffItemCtrl must remain, and it must show item 3001.
                Assert.Equal(3001, Assert.Single(left).stuffID);
            }
        }
    }
}
