/*
 * Exercises small dialogs and controls: TipDlg, StuffItemCtrl, HowToGetDlg with its RouteItem
 * rows, and MsgBoxMgr's confirm and input boxes. Each test runs inside a Client, and its prefabs
 * are built with the Tests.Shared.Ui helpers and registered under a name with Put. Controls are
 * found by object name through UICtrlPair, so binding depends only on the names in the built
 * hierarchy.
 */
using Swift;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.UI
{
    /// <summary>
    /// Item 3001 of the shipped tables comes from routes 1 (0&amp;4) and 2 (0&amp;2&amp;201); item 3201 from none.
    /// </summary>
    [Collection("Engine")]
    public class PopupTests
    {
        [Fact]
        public void AScreensControlsBindByName()
        {
            using (Client g = new Client())
            {
                Put("TipDlg", D("TipDlg", typeof(TipDlg), I("bg"), N("content"), T("txtTitle"), T("txtContent")));
                GameObject anchor = new GameObject("anchor");
                anchor.transform.position = new Vector3(30, 40, 0);
                GameObject tip = DlgMgr.Instance.ShowDlg("TipDlg");
                // SetData fills the title and content texts and moves the content to the anchor.
                tip.GetComponent<TipDlg>().SetData("Age", "Grows each year", anchor.transform);

                Assert.Equal("Age", Get<Text>(tip, "txtTitle").text);
                Assert.Equal("Grows each year", Get<Text>(tip, "txtContent").text);
                // The content takes the anchor's world position, (30, 40, 0).
                Assert.Equal(anchor.transform.position, Get<Transform>(tip, "content").position);
                // Tapping the background hides the tip.
                Tap(tip.GetComponent<UICtrlPair>().GetCtrl("bg"));
                Assert.False(tip.activeSelf);
            }
        }

        [Fact]
        public void ANameThePrefabLacksBindsToNothing()
        {
            using (Client g = new Client())
            {
                // The prefab has no "select" child, so the name binds to null.
                GameObject item = GameObjectUtil.CreateItem(D("StuffItem", typeof(StuffItemCtrl), I("head"), B("frame"), N("count", T("Text")), N("stars"), N("enhance"), T("level")), null);
                Assert.Null(item.GetComponent<UICtrlPair>().GetCtrl("select"));
                StuffItemCtrl ctrl = item.GetComponent<StuffItemCtrl>();
                // SetSelect with no select control does not throw and leaves IsSelected false.
                ctrl.SetSelect(true);
                Assert.False(ctrl.IsSelected);
            }
        }

        [Fact]
        public void AListIsBuiltAndClearedAndItsRowsJump()
        {
            using (Client g = new Client())
            {
                // The row template lies inactive inside the dialog.
                GameObject row = D("routeItem", typeof(RouteItem), T("destination"), T("desc"), B("btnGo"));
                Put("HowToGetDlg", D("HowToGetDlg", typeof(HowToGetDlg), I("icon"), I("frame"), T("name"), T("type"), T("num"), T("desc"), N("routeList"), Off(row), I("bg")));
                GameObject dlg = DlgMgr.Instance.ShowDlg("HowToGetDlg");
                Transform list = Get<Transform>(dlg, "routeList");

                // Item 3001 has two routes, so two rows; the second shows the destination of route
                // type 2.
                dlg.GetComponent<HowToGetDlg>().SetData(3001);
                Assert.Equal(2, list.childCount);
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetRouteTypeInfo(2).destination, Get<Text>(list.GetChild(1).gameObject, "destination").text);

                int steps = 0;
                g.Give("growP", new Swift.Lib.Dbase("cond", new int[] { 0, 1 }));
                // A fresh JumpMgr holds only the three steps registered next.
                JumpMgr.Instance = new JumpMgr();
                JumpMgr.Instance.Register(0, () => steps++);
                JumpMgr.Instance.Register(2, () => steps++);
                JumpMgr.Instance.Register(201, () => steps++);
                // Row 1 is route 0&2&201, so its steps 0, 2 and 201 each run once: 3.
                Click(list.GetChild(1).gameObject, "btnGo");
                Assert.Equal(3, steps);

                // Item 3201 has no routes; the count is read after a frame, and only then are the
                // old rows gone.
                dlg.GetComponent<HowToGetDlg>().SetData(3201);
                Engine.Frame();
                Assert.Equal(0, list.childCount);
            }
        }

        [Fact]
        public void AConfirmBoxRunsItsCallbackOnOkAndNotOnCancel()
        {
            using (Client g = new Client())
            {
                int ok = 0, cancel = 0;
                // The first argument, the title, is empty; g.Box holds the content text while the
                // box is shown.
                SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage("", "Sure?", () => ok++, () => cancel++);
                ConfirmDlg box = DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>();
                Assert.Equal("Sure?", g.Box);
                // Cancel runs only the cancel callback and closes the box.
                box.btnCancel.onClick.Invoke();
                Assert.Equal(0, ok);
                Assert.Equal(1, cancel);
                Assert.Null(g.Box);

                SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage("", "Sure?", () => ok++, () => cancel++);
                box.btnConfirm.onClick.Invoke();
                Assert.Equal(1, ok);
                Assert.Equal(1, cancel);

                // Cancelling an input box leaves cancel at 1, so the earlier box's callbacks no
                // longer fire.
                SingleInstance<MsgBoxMgr>.Instance.ShowInputMessage("Key", s => { });
                box.btnCancel.onClick.Invoke();
                Assert.Equal(1, cancel);
            }
        }

        [Fact]
        public void AnInputBoxHandsOnWhatWasTyped()
        {
            using (Client g = new Client())
            {
                string typed = null;
                SingleInstance<MsgBoxMgr>.Instance.ShowInputMessage("Key", s => typed = s);
                ConfirmDlg box = DlgMgr.Instance.FindDlg("NormalConfirmDlg").GetComponent<ConfirmDlg>();
                // The input box hides the content text.
                Assert.False(box.txtContent.gameObject.activeSelf);
                box.inputField.text = "ABC123";
                // Confirm hands the field's text to the callback.
                box.btnConfirm.onClick.Invoke();
                Assert.Equal("ABC123", typed);
            }
        }
    }
}
