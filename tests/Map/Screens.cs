/*
 * Builds by hand, with the Tests.Shared.Ui helpers, the objects the battle code finds by name, and
 * registers each one with Put. Battle places BattleDlg with its two camps, SummaryDlg with its win
 * and lose panels, the reward screen, and the items under Ctrl/; StageView places the stage
 * preview. Every tween made here lasts 0.05 s. Each CampCtrl gets its node references by child
 * path, so the names in the builders must match those lookups.
 */
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>The battle screens and the list items they make, placed as their prefabs.</summary>
    static class Screens
    {
        /// <summary>
        /// Makes a named object from the given parts, adds one tween of type T lasting 0.05 s, and
        /// returns the object so it can be nested in a larger builder call.
        /// </summary>
        static GameObject Tw<T>(string name, params object[] parts) where T : UITweener
        {
            GameObject go = N(name, parts);
            go.AddComponent<T>().duration = 0.05f;
            return go;
        }

        /// <summary>
        /// Builds one side of the battle, used for both CampL and CampR: hero, skill, energy, buff,
        /// life and speed nodes under a root that carries CampCtrl.
        /// </summary>
        static GameObject Camp(string name)
        {
            GameObject hero = D("HeroItem", N("LoseOb"), Tw<TweenAlpha>("EnterMask", typeof(Image)), Tw<TweenAlpha>("InHurtMask", typeof(Image)),
                Tw<TweenPosition>("DmgTxt", typeof(Text)), N("OrderTxt", typeof(Text)), N("HeroPoint"));
            // The hero item itself carries three position tweens besides those on its children.
            for (int i = 0; i < 3; i++)
                hero.AddComponent<TweenPosition>().duration = 0.05f;
            hero.AddComponent<HeroCtrl>();
            GameObject camp = N(name,
                D("Hero", hero, N("MainPos"), N("SubPos1"), N("SubPos2"), typeof(CHeroNode)),
                // The skill effect is a hidden template holding its text and icon; each cast copies it into tfContent.
                Name(D("Skill", N("SkillLst"), N("tfContent"), Off(Tw<TweenAlpha>("SkillEffect", typeof(Image), Tw<TweenPosition>("SkillTxt", typeof(Text)), Tw<TweenAlpha>("Icon", typeof(Image)))),
                    typeof(CSkillNode)), "SkillTxt", "SkillEffect/SkillTxt", "Icon", "SkillEffect/Icon"),
                D("Energy", D("EnergyItem", N("FillImg", typeof(Image)), typeof(EnergyCtrl)), N("EnergyLst"), N("txtEnergy", typeof(Text)), N("goEnergy"), typeof(CEnergyNode)),
                D("Buff", D("BuffItem", N("Icon", typeof(Image)), N("RoundTxt", typeof(Text)), N("MultipleTxt", typeof(Text)), typeof(BuffCtrl)), N("BuffLst"), typeof(CBuffNode)),
                D("Life", D("HpBar", N("HpTxt", typeof(Text)), N("HpImg", typeof(Image)), typeof(HpCtrl)), typeof(CLifeNode)),
                N("Quick", N("txtQuick", typeof(Text))));
            // The skill text tween sits beside an alpha tween on the same text.
            camp.transform.Find("Skill/SkillEffect/SkillTxt").gameObject.AddComponent<TweenAlpha>().duration = 0.05f;
            camp.transform.Find("Hero/HeroItem/DmgTxt").gameObject.AddComponent<TweenAlpha>().duration = 0.05f;
            // CampCtrl's node fields are set through Find paths. transform.Find returns null for a
            // path that no longer exists, so renaming a child above makes the GetComponent call
            // throw here.
            CampCtrl ctrl = camp.AddComponent<CampCtrl>();
            ctrl.HeroNode = camp.transform.Find("Hero").GetComponent<CHeroNode>();
            ctrl.SkillNode = camp.transform.Find("Skill").GetComponent<CSkillNode>();
            ctrl.EnergyNode = camp.transform.Find("Energy").GetComponent<CEnergyNode>();
            ctrl.BuffNode = camp.transform.Find("Buff").GetComponent<CBuffNode>();
            ctrl.LifeNode = camp.transform.Find("Life").GetComponent<CLifeNode>();
            ctrl.txtQuick = camp.transform.Find("Quick/txtQuick").GetComponent<Text>();
            return camp;
        }

        /// <summary>
        /// One enemy slot of the lose panel, with the Name and Resulet texts.
        /// </summary>
        static GameObject Enemy(string name)
        {
            return N(name, Texts("Name", "Resulet"));
        }

        /// <summary>
        /// The skip control; the stage preview and both summary panels each get their own copy.
        /// </summary>
        static GameObject Skip()
        {
            return D("goSkip", Buttons("btnSkip"), typeof(SkipCtrl));
        }

        /// <summary>StageViewDlg: the stage preview with its three enemy name and skill slots.</summary>
        public static void StageView()
        {
            // namelist gets three Text children named 0 to 2, and skilllist gets three children
            // with the same names, each holding skill items s1, s2 and s3.
            GameObject names = N("namelist"), skills = N("skilllist");
            for (int i = 0; i < 3; i++)
            {
                N(i.ToString(), typeof(Text)).transform.SetParent(names.transform, false);
                N(i.ToString(), Prefabs.SkillItem("s1"), Prefabs.SkillItem("s2"), Prefabs.SkillItem("s3")).transform.SetParent(skills.transform, false);
            }
            Put("StageViewDlg", D("StageViewDlg", Texts("StageTxt", "NameTxt", "DescTxt", "txtwords", "txtContinue"), N("HeroLst"), N("BonusLst"), names, skills,
                Buttons("BattleBtn", "CloseBtn"), Skip(), typeof(StageViewDlg)));
        }

        /// <summary>BattleDlg, SummaryDlg with its win and lose panels, the reward screen, and the items they make.</summary>
        public static void Battle()
        {
            // These items are registered under Ctrl/ paths, beside the dialogs placed below.
            Put("Ctrl/HeroItem", Prefabs.HeroItem());
            Put("Ctrl/SkillItem", Prefabs.SkillItem());
            Put("Ctrl/SkillArrow", D("SkillArrow", N("Icon", typeof(Image)), typeof(SkillArrowCtrl)));
            Put("Ctrl/BatHeroItem", D("BatHeroItem", Texts("LNameTxt", "RNameTxt", "txtNeili"), N("NumImg", typeof(Image)), N("LeaderImg", typeof(Image)), N("HeroPoint"), typeof(BatHeroItemCtrl)));
            Put("Ctrl/ProgressItem", D("ProgressItem", N("txtTip", typeof(Text)), N("sldProgress", typeof(Slider)), typeof(ProgressItemCtrl)));
            Prefabs.Bonus();
            // BattleDlg holds both camps, the switch node, the speed (AmpBtn) and skip buttons,
            // and the round and battle texts.
            GameObject battle = D("BattleDlg", N("AmpRedP"), N("SkipRedP"), Camp("CampL"), Camp("CampR"),
                D("SwitchNode", Tw<TweenPosition>("SwitchTxt", typeof(Text)), Tw<TweenAlpha>("SwitchBG", typeof(Image)), typeof(CSwitchNode)),
                Texts("AmpTxt", "TipTxt", "RoundTxt", "BattleTxt"), N("iconLeft"), N("iconRight"), N("Mod"), Buttons("AmpBtn"), N("SkipBtn", typeof(Image), typeof(Button), N("ban"), Texts("Text")), typeof(BattleDlg));
            battle.transform.Find("SwitchNode/SwitchTxt").gameObject.AddComponent<TweenAlpha>().duration = 0.05f;
            Put("BattleDlg", battle);
            // The lose panel's npcLst holds three enemy slots named 0, 1 and 2, the names
            // StageTests looks up.
            Put("SummaryDlg", D("SummaryDlg",
                D("Win", Texts("txtcontinue", "txtBattleTip"), N("BonusLst"), N("bonusPanel"), Buttons("NextBtn"), Skip(), typeof(WinPanel)),
                D("Lose", N("RedP"), Skip(), Texts("txtContinue", "txtnl", "txtFullRoundTip"), N("npcLst", Enemy("0"), Enemy("1"), Enemy("2")),
                    Buttons("AgainBtn", "btnjumpneili", "btnjumphero", "btnjumpequip", "btnjumpcompose", "btnjumpxinfa"), typeof(LosePanel)),
                Texts("txtAfkTip"), Buttons("btnBack"), typeof(SummaryDlg)));
        }
    }
}
