using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using static Tests.Shared.Ui;

namespace Tests.UI
{
    /// <summary>
    /// The game after login as the scene holds it: the canvases (UICanvasGroup) and the main screen
    /// (Prefabs/MainDlg) shown and started, the grow tip (Prefabs/GrowTipDlg) ready for its start. Tab buttons sit under "Bottom" with the object names the
    /// red-point and arrow tables give (btnMap, btnPack for the fight and bag tabs).
    /// </summary>
    sealed class MainScreen : System.IDisposable
    {
        public readonly Client Game;
        public readonly GameObject Dlg;

        /// <summary>
        /// reply answers the requests from the login on (the grow tip's 3505 among them).
        /// </summary>
        public MainScreen(System.Func<ushort, Dbase, Dbase> reply = null)
        {
            JumpMgr.Instance = new JumpMgr();
            DlgStateMgr.Instance.Init();

            // The stand-in server's own new player logs in through the login screen's button.
            Game = new Client(reply, () =>
            {
                GameObject canvases = N("Canvas", N("Bottom", typeof(Canvas)), N("CurBottom", typeof(Canvas)), N("Normal", typeof(Canvas)), N("Middle", typeof(Canvas)), N("Top", typeof(Canvas)));
                UICanvasGroup group = canvases.AddComponent<UICanvasGroup>();
                Canvas[] layers = canvases.GetComponentsInChildren<Canvas>(true);
                group.BottomCanvas = layers[0];
                group.CurBottomCanvas = layers[1];
                group.NormalCanvas = layers[2];
                group.MiddleCanvas = layers[3];
                group.TopCanvas = layers[4];
                canvases.SetActive(true);

                GameObject main = D("MainDlg", typeof(MainDlg), N("topbar", T("txtAge"), T("txtMoney"), T("txtGem"), T("txtScore"), T("txtQQ"), N("level", T("txtLevel"))),
                    N("Bottom", Tab("btnHero"), Tab("btnShop"), Tab("btnPractice"), Tab("btnMap"), Tab("btnPack"), Tab("btnChat"), Tab("btnHome")));
                Name(main, "txtAge", "topbar/txtAge", "txtMoney", "topbar/txtMoney", "txtGem", "topbar/txtGem", "txtScore", "topbar/txtScore", "txtQQ", "topbar/txtQQ",
                    "txtLevel", "topbar/level/txtLevel", "btnHero", "Bottom/btnHero", "btnShop", "Bottom/btnShop", "btnPractice", "Bottom/btnPractice",
                    "btnFight", "Bottom/btnMap", "btnBag", "Bottom/btnPack", "btnChat", "Bottom/btnChat", "btnHome", "Bottom/btnHome");
                Put("MainDlg", main);
                Put("GrowTipDlg", D("GrowTipDlg", typeof(GrowTipDlg), T("txtTime"), T("txtAge"), T("txtNeili"), T("txtQixue"), T("txtGongji"), T("txtFangyu"),
                    T("txtBingqi"), T("txtWaigong"), T("txtNeigong"), B("btnOK")));
                Put("GuideDlg", D("GuideDlg", typeof(GuideDlg), T("desc"), T("next"), N("nexthint"), B("bg")));
                Put("InitialDlg", D("InitialDlg", typeof(InitialDlg), Off(N("tip")), Question("Q1"), Question("Q2"), Question("Q3"), Feedback("FB1"), Feedback("FB2"), Feedback("FB3")));
                PutPractice();
            });
            Dlg = DlgMgr.Instance.FindDlg("MainDlg");
            Engine.Frame();
        }

        /// <summary>
        /// Places the practice hub (Prefabs/DlgPractice), which the main screen opens at start; its
        /// feature buttons sit under "Grid" named by their ids, as the red-point table gives them.
        /// </summary>
        static void PutPractice()
        {
            GameObject fill = I("fill");
            GameObject fatigue = N("sdFatigue", typeof(UnityEngine.UI.Slider), fill, T("progressTxt"));
            fatigue.GetComponent<UnityEngine.UI.Slider>().fillRect = (RectTransform)fill.transform;
            GameObject dlg = D("DlgPractice", typeof(DlgPractice), Prop("tfQiXueZiZhi"), Prop("tfGongJiZiZhi"), Prop("tfFangYuZiZhi"), Prop("tfBingQiZiZhi"),
                Prop("tfWaiGongZiZhi"), Prop("tfNeiGongZiZhi"), N("tfProp"), fatigue, I("imgFatigueBg"), N("sdRunning", typeof(UnityEngine.UI.Slider)), T("txtName"),
                T("txtPhase"), T("txtNextPhase"), I("imgDrawing"), T("txtFuncTip"), T("txtCycleTip"), B("btnNotice", T("Text")), B("btnJingMai"), B("btnInfo"), B("btnLearn"),
                N("Grid", B("btn301", T("Text")), B("btn302", T("Text")), B("btn303", T("Text")), B("btn304", T("Text")), B("btn305", T("Text")), B("btn306"), B("btn307"),
                    B("btn309", T("Text")), B("btn310", T("Text"))));
            Name(dlg, "btnNeiLi", "Grid/btn301", "btnZhaoShi", "Grid/btn302", "btnXinFa", "Grid/btn303", "btnSign", "Grid/btn304", "btnGift", "Grid/btn305",
                "btnExpect", "Grid/btn306", "btnPlan", "Grid/btn307", "btnCompose", "Grid/btn309", "btnRanking", "Grid/btn310");
            Put("DlgPractice", dlg);
        }

        static GameObject Prop(string name)
        {
            return B(name, T("Tip"), I("icon"), T("Now"), T("cycle"), I("Image"));
        }

        static GameObject Question(string name)
        {
            return N(name, N("option1", T("answer")), N("option2", T("answer")), N("option3", T("answer")));
        }

        static GameObject Feedback(string name)
        {
            return Off(N(name, Off(N("option1")), Off(N("option2")), Off(N("option3"))));
        }

        static GameObject Tab(string name)
        {
            return B(name, N("Selected"), N("NotSelected", T("Text")), Off(N("lock")));
        }

        public GameObject Ctrl(string name)
        {
            return Dlg.GetComponent<UICtrlPair>().GetCtrl(name);
        }

        public bool Selected(string tab)
        {
            return Ctrl(tab).transform.Find("Selected").gameObject.activeSelf;
        }

        public bool Locked(string tab)
        {
            return Ctrl(tab).transform.Find("lock").gameObject.activeSelf;
        }

        public bool Dot(string tab)
        {
            Transform dot = Ctrl(tab).transform.Find("redpoint");
            return dot != null && dot.gameObject.activeSelf;
        }

        /// <summary>
        /// The screen of that name if DlgMgr shows it.
        /// </summary>
        public static bool Shown(string name)
        {
            GameObject go = DlgMgr.Instance.FindDlg(name);
            return go != null && go.activeInHierarchy;
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
