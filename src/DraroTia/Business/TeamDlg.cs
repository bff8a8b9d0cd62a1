/*
 * Team setup dialog for a stage. It lays out as many player slots as main-stage progress unlocks,
 * restores the last lineup from PlayerPrefs, lists the player's heroes filtered by camp, and shows
 * the power of both sides. heroSlots and heroCtrls are parallel arrays indexed by slot. Every
 * change goes through SetHeroSlots, usually followed by ShowHero to rebuild the list and power,
 * and by Save to persist tokens. Slots are filled or emptied by clicking and reordered by
 * dragging; the battle button fights the stage NPCs and hands the report to BattleDlg.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Battle;
using DraroTia;
using Swift;
using Swift.Lib;

namespace DraroTia.Business {
    public class TeamDlg : MonoBehaviour {
        Text stageTxt;

        Text heroPowerTxt;
        Text npcPowerTxt;

        Text slot2Txt;
        Text slot3Txt;

        Transform heroContent;
        Transform npcContent;
        Transform allContent;

        GameObject heroPrefab;
        GameObject batHeroPrefab;

        Toggle[] campTgs;

        /// <summary>
        /// Index i is slot i and is shown with order i + 1. A null entry means an empty slot.
        /// </summary>
        Hero[] heroSlots;
        BatHeroItemCtrl[] heroCtrls;
        /// <summary>
        /// Camp filter for the hero list. A value of 0 shows every camp; any other value shows only
        /// heroes whose hInfo.camp equals it.
        /// </summary>
        int campSign;
        StageInfo stageInfo;

        void Awake() {
            UICtrlPair vc = GetComponent<UICtrlPair>();

            stageTxt = vc.GetCtrlComponent<Text>("StageTxt");

            heroPowerTxt = vc.GetCtrlComponent<Text>("LeftPower");
            npcPowerTxt = vc.GetCtrlComponent<Text>("RightPower");

            slot2Txt = vc.GetCtrlComponent<Text>("Slot2Txt");
            slot3Txt = vc.GetCtrlComponent<Text>("Slot3Txt");

            heroContent = vc.GetCtrlComponent<Transform>("Left");
            npcContent = vc.GetCtrlComponent<Transform>("Right");
            allContent = vc.GetCtrlComponent<Transform>("AllLst");

            Button tipBtn = vc.GetCtrlComponent<Button>("TipBtn");
            tipBtn.onClick.AddListener(OnTipBtn);
            Button resetBtn = vc.GetCtrlComponent<Button>("ResetBtn");
            resetBtn.onClick.AddListener(OnResetBtn);
            Button battleBtn = vc.GetCtrlComponent<Button>("BattleBtn");
            battleBtn.onClick.AddListener(OnBattleBtn);

            Button back = vc.GetCtrlComponent<Button>("BackBtn");
            back.onClick.AddListener(delegate { gameObject.SetActive(false); });

            //阵营选择
            campTgs = new Toggle[7];
            for (int i = 0; i < campTgs.Length; i++) {
                // The index is copied into a local so each listener captures its own toggle
                // number. Capturing the shared loop variable would give 7 in every listener.
                int index = i;
                campTgs[i] = vc.GetCtrlComponent<Toggle>(i.ToString());
                campTgs[i].onValueChanged.AddListener((bool isOn) => { OnTgValueChanged(isOn, index); });
            }

            heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
            batHeroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BatHeroItem");
        }

        public void SetData(StageInfo stageInfo) {
            this.stageInfo = stageInfo;
            // BuildHeroSlots must run first because Load and ShowHero fill and read the arrays it
            // sizes. Turning toggle 0 on resets the filter to all camps. If that toggle is already
            // on, no change event fires, which is why ShowHero is also called directly.
            BuildHeroSlots();
            Load();
            ShowNpc();
            ShowHero();
            campTgs[0].isOn = true;
        }


        //建立英雄上阵格子，并且展示已经上阵的英雄
        void BuildHeroSlots() {
            //解锁
            int mainStage = PlayerMgr.Instance.Player.Profile.MainStage;

            slot2Txt.text = string.Format(LanguageMgr.Instance.GetText("TEAMDLG_86", "完成{0}后解锁\n第2名上阵英雄"), ConfigHelper.GetLevelName(GlobalConst.HeroSlotOpen[1]));
            slot3Txt.text = string.Format(LanguageMgr.Instance.GetText("TEAMDLG_87", "完成{0}后解锁\n第3名上阵英雄"), ConfigHelper.GetLevelName(GlobalConst.HeroSlotOpen[2]));
            // Each lock hint stays visible while MainStage is below its threshold. Reading indexes
            // 1 and 2 requires HeroSlotOpen to have at least three entries.
            slot2Txt.gameObject.SetActive(mainStage < GlobalConst.HeroSlotOpen[1]);
            slot3Txt.gameObject.SetActive(mainStage < GlobalConst.HeroSlotOpen[2]);

            int count = 0;
            // The slot count is the number of thresholds already reached. For example, thresholds
            // 0, 10 and 20 with MainStage 15 give 2 slots.
            for (int i = 0; i < GlobalConst.HeroSlotOpen.Length; i++) {
                if (mainStage >= GlobalConst.HeroSlotOpen[i]) {
                    count++;
                }
            }

            heroSlots = new Hero[count];
            heroCtrls = new BatHeroItemCtrl[count];

            //ctrl
            GameObjectUtil.ClearChildren(heroContent);
            for (int i = 0; i < heroCtrls.Length; i++) {
                GameObject temp = GameObjectUtil.CreateItem(batHeroPrefab, heroContent);
                BatHeroItemCtrl ctrl = temp.GetComponent<BatHeroItemCtrl>();
                // Order is set to the 1-based slot number, which Swap turns back into an array
                // index.
                ctrl.SetHero(null, i + 1);
                ctrl.onClick = delegate (Hero token, int id) { DownSelect(token); };
                heroCtrls[i] = ctrl;
                //拖拽
                DragCtrl dragCtrl = temp.AddComponent<DragCtrl>();
                // After any drag ends, every slot control snaps back to its fixed position in
                // slotPos.
                dragCtrl.onEndDrag = SetPos;
                DropCtrl dropCtrl = temp.AddComponent<DropCtrl>();
                // Dropping this slot onto another slot swaps their heroes. Drops onto objects
                // without a BatHeroItemCtrl are ignored.
                dropCtrl.onBatHeroDrop = delegate (GameObject target) {
                    BatHeroItemCtrl ctrl2 = target.GetComponent<BatHeroItemCtrl>();
                    if (null != ctrl2)
                        Swap(ctrl, ctrl2);
                };
            }
            SetPos();
        }
        //展示所有的英雄
        void ShowHero() {
            GameObjectUtil.ClearChildren(allContent);
            //上阵的英雄
            HashSet<Hero> sels = new HashSet<Hero>(heroSlots);

            HeroItemCtrl itemCtrl;

            //具体的英雄
            HashSet<int> groupSet = new HashSet<int>();
            foreach (Hero hero in sels) {
                if (hero != null) {
                    groupSet.Add(hero.hInfo.group);
                }
            }
            PlayerData pd = PlayerMgr.Instance.Player;
            List<Hero> heroList = new List<Hero>();
            foreach (object ob in pd.HeroMgr.Values) {
                Hero hero = (Hero)ob;
                // Role heroes and heroes without config info never appear in the list.
                if (hero.IsRole) {
                    continue;
                }
                if (hero.hInfo == null) {
                    continue;
                }

                if (campSign == 0 || hero.hInfo.camp == campSign) {
                    heroList.Add(hero);
                }

            }
            // Heroes are sorted by level, then by quality, both descending, then by id ascending.
            heroList.Sort(ListSort);
            for (int i = 0; i < heroList.Count; i++) {
                Hero hero = heroList[i];
                itemCtrl = GameObjectUtil.CreateItem(heroPrefab, allContent).GetComponent<HeroItemCtrl>();
                itemCtrl.SetData_Ins(hero.Token);

                // Slotted heroes get a green state and clicking removes them. Heroes from a
                // slotted group are locked and clicking only shows a tip. All other heroes are
                // normal and clicking adds them.
                if (sels.Contains(hero)) {
                    itemCtrl.SetState(HeroItemState.SelGreen);
                    itemCtrl.OnClickEvent = (token, id) => { DownSelect(token); };
                } else if (groupSet.Contains(hero.hInfo.group)) {
                    itemCtrl.SetState(HeroItemState.Locked);
                    itemCtrl.OnClickEvent = (token, id) => { SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TEAMDLG_168", "此类英雄已经上阵")); };
                } else {
                    itemCtrl.SetState(HeroItemState.Normal);
                    itemCtrl.OnClickEvent = (token, id) => { UpSelect(token); };
                }
            }

            RefreshPower();
        }
        //展示NPC
        void ShowNpc() {
            GameObjectUtil.ClearChildren(npcContent);
            stageTxt.text = stageInfo.process_desc;
            // One enemy slot per stage NPC, on the right camp; power comes from RefreshPower.
            for (int i = 0; i < stageInfo.Npcs.Count; i++) {
                BatHeroItemCtrl ctrl = GameObjectUtil.CreateItem(batHeroPrefab, npcContent).GetComponent<BatHeroItemCtrl>();
                ctrl.SetActor(stageInfo.Npcs[i], i + 1, 0, true, 2, "");
            }
        }

        int ListSort(Hero hero1, Hero hero2) {
            // Comparing hero2 against hero1 gives descending order. For levels 5 and 3, the
            // level-5 hero comes first.
            int val = hero2.Level.CompareTo(hero1.Level);
            if (val == 0) {
                val = hero2.Quality.CompareTo(hero1.Quality);
                if (val == 0)
                    val = hero1.id.CompareTo(hero2.id);
            }
            return val;
        }

        //刷新势力
        void RefreshPower() {
            int leftPower = 0;
            //已经上阵的
            for (int i = 0; i < heroSlots.Length; i++) {
                if (heroSlots[i] != null) {
                    leftPower += bnCommonHelper.ForceScoreCalc(heroSlots[i]);
                }
            }
            int rightPower = 0;
            //敌对的
            for (int i = 0; i < stageInfo.Npcs.Count; i++) {
                // NPC ids without config info add nothing to the enemy power.
                NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(stageInfo.Npcs[i]);
                if (npcInfo != null) {
                    rightPower += bnCommonHelper.ForceScoreCalc(npcInfo);
                }
            }
            //显示战力
            heroPowerTxt.text = leftPower.ToString();
            npcPowerTxt.text = rightPower.ToString();
        }

        void UpSelect(string heroToken) {
            Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(heroToken);
            if (hero != null) {
                UpSelect(hero);
            }
        }
        /// <summary>
        /// Fills the first empty slot. After the middle hero of three is removed, the next pick
        /// goes into the middle slot.
        /// </summary>
        void UpSelect(Hero hero) {
            for (int i = 0; i < heroSlots.Length; i++) {
                if (heroSlots[i] == null) {
                    SetHeroSlots(i, hero);
                    ShowHero();
                    Save();
                    return;
                }
            }
            // Reached only when every slot is occupied; nothing changes and nothing is saved.
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TEAMDLG_249", "阵型已满"));
        }
        void DownSelect(string heroToken) {
            Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(heroToken);
            if (hero != null) {
                DownSelect(hero);
            }
        }
        /// <summary>
        /// Matches by reference. A hero that is in no slot leaves the lineup unchanged, and nothing
        /// is saved.
        /// </summary>
        void DownSelect(Hero hero) {
            for (int i = 0; i < heroSlots.Length; i++) {
                if (heroSlots[i] == hero) {
                    SetHeroSlots(i, null);
                    ShowHero();
                    Save();
                    return;
                }
            }
        }
        /// <summary>
        /// Order - 1 recovers the slot index set in BuildHeroSlots. Only positions change, not
        /// which heroes are slotted, so the list and power are not rebuilt. Dropping a slot on
        /// itself writes the same hero back.
        /// </summary>
        void Swap(BatHeroItemCtrl a, BatHeroItemCtrl b) {
            Hero aHero = a.Hero;
            int aIndex = a.Order - 1;
            Hero bHero = b.Hero;
            int bIndex = b.Order - 1;
            SetHeroSlots(aIndex, bHero);
            SetHeroSlots(bIndex, aHero);
            Save();
        }

        void SetPos() {
            for (int i = 0; i < heroCtrls.Length; i++) {
                if (null != heroCtrls[i]) {
                    // slotPos holds one position per slot index, so it needs at least as many
                    // entries as heroCtrls.
                    heroCtrls[i].transform.localPosition = slotPos[i];
                }
            }
        }

        void SetHeroSlots(int index, Hero hero) {
            heroSlots[index] = hero;
            // Keeps the data array and the slot control in step. Callers refresh the list and save
            // on their own.
            heroCtrls[index].SetHero(hero, index + 1);
        }

        void OnTgValueChanged(bool isOn, int type) {
            if (isOn) {
                campSign = type;
                ShowHero();
            }
        }

        void OnTipBtn() {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TEAMDLG_318", "阵营克制功能，暂未开放"));
        }

        void OnResetBtn() {
            // Each DownSelect rebuilds the list and saves, so a full reset does this once per
            // slotted hero.
            for (int i = 0; i < heroSlots.Length; i++) {
                if (heroSlots[i] != null) {
                    DownSelect(heroSlots[i]);
                }
            }
        }

        void OnBattleBtn() {
            PlayerData playerData = PlayerMgr.Instance.Player;
            if (playerData == null) {
                return;
            }
            // Tokens are collected in slot order, and empty slots are skipped.
            List<string> leftlst = new List<string>();
            for (int i = 0; i < heroSlots.Length; i++) {
                if (heroSlots[i] != null) {
                    leftlst.Add(heroSlots[i].Token);
                }
            }
            if (leftlst.Count == 0) {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TEAMDLG_344", "选择上阵英雄"));
                return;
            }
            List<string> npclst = new List<string>();
            for (int i = 0; i < stageInfo.Npcs.Count; i++) {
                npclst.Add(stageInfo.Npcs[i].ToString());
            }
            // RunBattle is called before the report is read. The report data, plus the stage id
            // and type, goes to BattleDlg before this dialog hides itself.
            DraroTia.Battle.Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, leftlst, npclst, false, true);
            battle.RunBattle();
            Dbase res = battle.report.GetData();
            res.Add("stageId", stageInfo.id);
            res.Add("stageType", stageInfo.type);

            BattleDlg dlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>();
            dlg.SetData(res);

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Local positions for up to three slots, each 181.73 units below the previous one.
        /// </summary>
        Vector3[] slotPos = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, -181.73f, 0), new Vector3(0, -363.46f, 0) };

        void Load() {
            // The lineup is stored as slot tokens joined by '#', with an empty string for an empty
            // slot, so "A##C" restores slots 0 and 2. Missing entries, empty entries and tokens
            // for which Query returns null leave the slot null. Entries beyond the slot count are
            // ignored.
            string str = PlayerPrefs.GetString("batHero");
            string[] arr = str.Split('#');
            for (int i = 0; i < heroSlots.Length; i++) {
                Hero hero = null;
                if (arr.Length > i && arr[i] != "") {
                    hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(arr[i]);
                }
                heroSlots[i] = hero;
                heroCtrls[i].SetHero(hero, i + 1);
            }
        }
        void Save() {
            StringBuilder sb = new StringBuilder();
            // Writes one entry per slot. Two slots with only the second filled produce "#B", which
            // Load reads back the same way.
            PlayerPrefs.DeleteKey("batHero");
            for (int i = 0; i < heroSlots.Length; i++) {
                sb.Append(heroSlots[i] != null ? heroSlots[i].Token : "");
                if (i < heroSlots.Length - 1) {
                    sb.Append("#");
                }
            }
            PlayerPrefs.SetString("batHero", sb.ToString());
        }
    }
}
