using UnityEngine;
using UnityEngine.UI;
using static Tests.Shared.Ui;

namespace Tests.Shared
{
    /// <summary>
    /// Prefabs that screens of several areas use, built as the game holds them.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Places the common reward screen (BonusDlg) and the reward tile it lists (Ctrl/BonusItem).
        /// </summary>
        public static void Bonus()
        {
            Put("BonusDlg", D("BonusDlg", typeof(BonusDlg), T("TipTxt"), N("Lst"), T("FailTxt"), T("TitleTxt"), I("BG")));
            Put("Ctrl/BonusItem", D("BonusItem", typeof(BonusCtrl), D("Coin", typeof(BonusCoinCtrl), I("Frame"), I("Icon"), T("CntTxt")),
                D("Hero", typeof(BonusHeroCtrl), T("CntTxt")), D("Item", typeof(BonusItemCtrl), I("Frame"), I("Icon"), T("CntTxt"), T("txtTime")),
                D("Equip", typeof(BonusEquipCtrl), I("Frame"), I("Icon"), T("CntTxt"), N("goStar"), N("tfStar"))));
        }

        /// <summary>The item tile (Ctrl/StuffItem).</summary>
        public static GameObject StuffItem(string name = "StuffItem")
        {
            return D(name, typeof(StuffItemCtrl), I("head"), B("frame"), N("count", T("Text")), N("stars"), N("enhance"), T("level"), I("select"));
        }

        /// <summary>The skill tile (Ctrl/SkillItem).</summary>
        public static GameObject SkillItem(string name = "SkillItem")
        {
            return D(name, typeof(SkillItemCtrl), I("head"), B("frame"), T("level"), T("cost"), N("redpoint"), I("cata"));
        }

        /// <summary>The hero tile (Ctrl/HeroItem).</summary>
        public static GameObject HeroItem(string name = "HeroItem")
        {
            return D(name, typeof(HeroItemCtrl), I("head"), I("camp"), B("frame"), T("level"),
                N("Lock"), N("SelGreen"), N("SelYellow"), N("UpArrow"), N("PlusSign"), N("RankMax"), N("Highlight"), N("redpoint"), N("Chief"));
        }

        /// <summary>
        /// The login screen (DlgLogin) as the scene holds it, its fields set; built inactive.
        /// </summary>
        public static DlgLogin Login()
        {
            GameObject go = N("DlgLogin", Buttons("login", "name", "test", "age"),
                N("myName", typeof(InputField)), N("tempId", typeof(InputField)), N("myId", typeof(InputField)));
            DlgLogin dlg = go.AddComponent<DlgLogin>();
            dlg.btnLogin = go.transform.Find("login").GetComponent<Button>();
            dlg.btnGiveName = go.transform.Find("name").GetComponent<Button>();
            dlg.btnTest = go.transform.Find("test").GetComponent<Button>();
            dlg.btnAgeTip = go.transform.Find("age").GetComponent<Button>();
            dlg.ipfMyName = go.transform.Find("myName").GetComponent<InputField>();
            dlg.ipfTempID = go.transform.Find("tempId").GetComponent<InputField>();
            dlg.ipfMyID = go.transform.Find("myId").GetComponent<InputField>();
            return dlg;
        }
    }
}
