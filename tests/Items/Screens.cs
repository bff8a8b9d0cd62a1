using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// A logged-in player with the given parts (rKey, rInfo pairs), and the common reward screens
    /// (BonusDlg and its items) placed as their prefabs hold them.
    /// </summary>
    static class Screens
    {
        public static Client Login(params object[] parts)
        {
            Client g = new Client();
            g.Give("playerP", new Dbase("age", 18, "money", 1000, "gem", 1000, "mstage", 6002));
            for (int i = 0; i < parts.Length; i += 2)
                g.Give((string)parts[i], (Dbase)parts[i + 1]);
            Put("BonusDlg", D("BonusDlg", typeof(BonusDlg), T("TipTxt"), N("Lst"), T("FailTxt"), T("TitleTxt"), I("BG")));
            Put("Ctrl/BonusItem", D("BonusItem", typeof(BonusCtrl), D("Coin", typeof(BonusCoinCtrl), I("Frame"), I("Icon"), T("CntTxt")),
                D("Hero", typeof(BonusHeroCtrl), T("CntTxt")), D("Item", typeof(BonusItemCtrl), I("Frame"), I("Icon"), T("CntTxt"), T("txtTime")),
                D("Equip", typeof(BonusEquipCtrl), I("Frame"), I("Icon"), T("CntTxt"), N("goStar"), N("tfStar"))));
            return g;
        }

        /// <summary>
        /// Lists nested controls (paths under go) in its UICtrlPair too, under their own names.
        /// </summary>
        public static GameObject Also(GameObject go, params string[] paths)
        {
            UICtrlPair pair = go.GetComponent<UICtrlPair>();
            System.Collections.Generic.List<UICtrlPair.CtrlPair> ctrls = new System.Collections.Generic.List<UICtrlPair.CtrlPair>(pair.ctrls);
            foreach (string path in paths)
            {
                GameObject ctrl = go.transform.Find(path).gameObject;
                ctrls.Add(new UICtrlPair.CtrlPair { name = ctrl.name, ctrl = ctrl });
            }
            pair.ctrls = ctrls.ToArray();
            return go;
        }

        /// <summary>
        /// The bag's item tile (Ctrl/StuffItem).
        /// </summary>
        public static GameObject StuffItem(string name = "StuffItem")
        {
            return D(name, typeof(StuffItemCtrl), I("head"), B("frame"), N("count", T("Text")), N("stars"), N("enhance"), T("level"), I("select"));
        }

        /// <summary>
        /// Stacks of items (token, id, count triples) as the server's stuffP holds them.
        /// </summary>
        public static Dbase Stuffs(params object[] v)
        {
            Dbase items = new Dbase();
            for (int i = 0; i < v.Length; i += 3)
                items.Add((string)v[i], new Dbase("token", v[i], "id", v[i + 1], "count", v[i + 2]));
            return items;
        }

        /// <summary>
        /// Shows a screen the way the program does and returns it.
        /// </summary>
        public static GameObject Show(string name, DlgGroup group = DlgGroup.Middle)
        {
            return DlgMgr.Instance.ShowDlg(name, group);
        }

        /// <summary>
        /// How many game requests with this id the server has had.
        /// </summary>
        public static int Count(Client g, ushort id)
        {
            g.Net.Run(0.2);
            lock (g.Requests)
                return g.Requests.FindAll(r => r.Key == id).Count;
        }
    }
}
