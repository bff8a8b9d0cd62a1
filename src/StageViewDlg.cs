/*
 * Fills a stage preview dialog from a StageInfo and starts that stage's battle. SetData is the
 * entry point. It writes the stage texts, builds one hero item per NPC, fills up to three fixed
 * name and skill slots, lists the stage rewards, shows the recommended neili and updates the
 * chapter progress bar. The battle button sends the player through the neili gate in OnBattleClick
 * before OnBattle. SetData with skip set calls OnBattle directly. OnBattle runs the battle, tags
 * its report with stage and chapter data, hands it to BattleDlg and hides this dialog. Awake must
 * run first, since every later method uses the controls it looks up.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using DraroTia;
using DraroTia.Business;

public class StageViewDlg : MonoBehaviour
{
    //信息面板
    private Text stageTxt;
    private Text nameTxt;
    private Text descTxt;
    private Text txtContinue;
    private GameObject heroPrefab;
    private Transform heroContent;
    private GameObject bonusPrefab;
    private Transform bonusContent;
    /// <summary>
    /// Name and skill slots are children named "0", "1" and "2", found by the index turned into a
    /// string.
    /// </summary>
    private Transform tsNameList;
    private Transform tsSkillList;
    private Text txtWords;
    private SkipCtrl goSkip;

    //进度条
    private ProgressItemCtrl goProgress;

    //数据
    private StageInfo stageInfo;
    /// <summary>
    /// Kept beside stageInfo so ShowProgress can fetch this chapter's stage list and OnBattle can
    /// add it to the battle report.
    /// </summary>
    private int cid;  //章节

    /// <summary>
    /// Resolves every control by name through UICtrlPair, so the prefab must contain each named
    /// child. The close button only deactivates the dialog, so the next SetData reuses the same
    /// instance.
    /// </summary>
    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

        stageTxt = pair.GetCtrlComponent<Text>("StageTxt");
        nameTxt = pair.GetCtrlComponent<Text>("NameTxt");
        descTxt = pair.GetCtrlComponent<Text>("DescTxt");
        heroContent = pair.GetCtrlComponent<Transform>("HeroLst");
        bonusContent = pair.GetCtrlComponent<Transform>("BonusLst");
        tsNameList = pair.GetCtrlComponent<Transform>("namelist");
        tsSkillList = pair.GetCtrlComponent<Transform>("skilllist");

        Button battleBtn = pair.GetCtrlComponent<Button>("BattleBtn");
        battleBtn.onClick.AddListener(OnBattleClick);

        Button closeBtn = pair.GetCtrlComponent<Button>("CloseBtn");
        closeBtn.onClick.AddListener(delegate ()
        {
            this.gameObject.SetActive(false);
        });

        // Both prefabs are loaded once here and cloned for each hero and reward row in SetData.
        heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
        bonusPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        txtWords = pair.GetCtrlComponent<Text>("txtwords");
        goSkip = pair.GetCtrlComponent<SkipCtrl>("goSkip");
        txtContinue = pair.GetCtrlComponent<Text>("txtContinue");
    }

    /// <summary>
    /// cid and stageInfo are stored before the null check, so a null stage is remembered but leaves
    /// every control showing its previous content.
    /// </summary>
    public void SetData(int cid, StageInfo stageInfo,bool skip=false)
    {
        this.cid = cid;
        this.stageInfo = stageInfo;
        if (stageInfo == null) return;
        stageTxt.text = stageInfo.process_desc;
        nameTxt.text = stageInfo.name;
        // Stage descriptions hold a literal backslash followed by n, which is turned into a real
        // line break before display.
        string desc = stageInfo.desc.Replace("\\n", "\n");
        descTxt.text = desc;
        // Old hero items are removed first, so repeated SetData calls replace the list instead of
        // adding to it.
        GameObjectUtil.ClearChildren(heroContent);

        // Only three name and skill slots exist. With 2 NPCs, slots 0 and 1 are shown and slot 2
        // is hidden. With 5 NPCs, all three slots are shown, but hero items are still built for
        // all five.
        int npcLimit = 3;
        for (int i = 0; i < npcLimit; i++) {
            SetNameActive(i,(i<stageInfo.Npcs.Count));
            SetSkillListActive(i, (i < stageInfo.Npcs.Count));
        }

        // Running total of every NPC's fight neili. It is the value ShowNeiliInfo turns into the
        // recommended tier.
        int npcNeili = 0;
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            GameObject goItem = GameObjectUtil.CreateItem(heroPrefab, heroContent);
            // Bottom-centre pivot, so the 1.2 scale given to a chief below grows up from the
            // item's bottom edge.
            goItem.GetComponent<RectTransform>().pivot = new Vector2(0.5f,0);
            HeroItemCtrl ctrl = goItem.GetComponent<HeroItemCtrl>();
            ctrl.SetNpc_Tmp(stageInfo.Npcs[i], OnHeroItemClick);

            NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(stageInfo.Npcs[i]);
            FightInfo fightInfo = ConfigMgr.Instance.GetFightInfo(npcInfo.fight_id);
            npcNeili += fightInfo.neili;

            if (npcInfo != null)
            {
                // An NPC with chief equal to 1 is drawn 1.2 times larger and switched to the Chief
                // state.
                if (npcInfo.chief == 1) { 
                    goItem.transform.localScale = goItem.transform.localScale*1.2f;
                    ctrl.SetState(HeroItemState.Chief);
                }
                // Names and skills are written only for the first three NPCs, matching the fixed
                // slots switched on above.
                if (i < npcLimit)
                {
                    SetName(i, npcInfo.name);
                    SetSkillList(i, npcInfo);
                }
            }
        }

        // Rewards are rebuilt the same way as heroes. Each reward Dbase gives type, num and para
        // to one BonusCtrl.
        GameObjectUtil.ClearChildren(bonusContent);

        List<Dbase> rewardList = bnRewardHelper.GetRewards(stageInfo.reward_id);
        for (int i = 0; i < rewardList.Count; i++)
        {
            int type = rewardList[i].QueryInt("type");
            int num = rewardList[i].QueryInt("num");
            int para = rewardList[i].QueryInt("para");
            GameObject goBonusItem = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
            goBonusItem.GetComponent<BonusCtrl>().SetData(type, num, para);
        }

        int myNeili = PlayerMgr.Instance.Player.Profile.GetNeiliVal_base();
        ShowNeiliInfo(myNeili, npcNeili);

        // The skip path calls OnBattle directly and so bypasses the neili check in OnBattleClick.
        // ShowProgress still runs after it.
        if (skip) {
            OnBattle();
        }

        ShowProgress();
    }

    /// <summary>
    /// Appends to the slot's text instead of replacing it, so the name already set by SetName stays
    /// in front.
    /// </summary>
    private void SetNeili(int index, string neili) {
        tsNameList.Find(index.ToString()).GetComponent<Text>().text += neili;
    }

    /// <summary>
    /// 显示NPC组合的内力信息
    /// </summary>
    /// <param name="npcNeili">npc内力境界</param>
    private void ShowNeiliInfo(int myneili, int npcneili) {
        // Maps the summed NPC neili to a NeiliInfo tier. When no tier is found, the words text is
        // set to an empty string.
        NeiliInfo npcNeili = ConfigHelper.GetNeiliInfo(npcneili);
        string sInfo = string.Empty;
        if (npcNeili != null) {
            // Looks up a localized format by key, with a built-in default, and fills {0} with the
            // tier description.
            sInfo = string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_154", "\n推荐内力境界：{0}"), ConfigHelper.GetNeiliDesc(npcNeili));
        }
        txtWords.text = sInfo;
    }

    private void SetName(int index, string name) {
        tsNameList.Find(index.ToString()).GetComponent<Text>().text = name;
    }

    private void SetNameActive(int index, bool active) {
        tsNameList.Find(index.ToString()).gameObject.SetActive(active);
    }

    /// <summary>
    /// Each NPC slot has three fixed skill children, s1 to s3, each tied to one of skill_1 to
    /// skill_3. A child is filled and shown only when its skill id is positive. For example,
    /// skill_1 positive and skill_2 zero shows s1 and hides s2. A hidden child keeps whatever data
    /// it had before.
    /// </summary>
    private void SetSkillList(int index, NpcInfo info) {
        Transform tsSL = tsSkillList.Find(index.ToString());
        FightInfo fInfo = ConfigMgr.Instance.GetFightInfo(info.fight_id);
        SkillItemCtrl sItemCtrl = tsSL.Find("s1").GetComponent<SkillItemCtrl>();
        if (fInfo.skill_1 > 0) {
            sItemCtrl.SetData_ID(fInfo.skill_1, OnSkillItemClick);
        }
        sItemCtrl.gameObject.SetActive(fInfo.skill_1 > 0);

        sItemCtrl = tsSL.Find("s2").GetComponent<SkillItemCtrl>();
        if (fInfo.skill_2 > 0) {
            sItemCtrl.SetData_ID(fInfo.skill_2, OnSkillItemClick);
        }
        sItemCtrl.gameObject.SetActive(fInfo.skill_2 > 0);

        sItemCtrl = tsSL.Find("s3").GetComponent<SkillItemCtrl>();
        if (fInfo.skill_3 > 0) {
            sItemCtrl.SetData_ID(fInfo.skill_3, OnSkillItemClick);
        }
        sItemCtrl.gameObject.SetActive(fInfo.skill_3 > 0);
    }

    private void SetSkillListActive(int index, bool active) {
        tsSkillList.Find(index.ToString()).gameObject.SetActive(active);
    }

    /// <summary>
    /// Opens the shared skill info dialog in the Middle group and fills it by skill id, passing 0
    /// and false.
    /// </summary>
    private void OnSkillItemClick(int sid) {
        GameObject goSkilInfo = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo skillInfo = goSkilInfo.GetComponent<DlgSkillInfo>();
        if (skillInfo != null) {
            skillInfo.SetData_ID(sid, 0, false);
        }
    }

    /// <summary>
    /// Builds a multi-line tip holding only the stats above zero. For example, hp 500 with attack 0
    /// gives just the hp line. Each entry ends in a newline.
    /// </summary>
    private void OnHeroItemClick(int id, HeroItemCtrl ctrl) {
        NpcInfo info = ConfigMgr.Instance.GetNpcInfo(id);
        FightInfo fin = ConfigMgr.Instance.GetFightInfo(info.fight_id);
        string sInfo = string.Empty;
        if (fin.quick > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_256", "  先攻：{0}\n"), fin.quick);
        }
        if (fin.hp > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_235", "  气血：{0}\n"), fin.hp);
        }    
        if (fin.attack > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_237", "  攻击：{0}\n"), fin.attack);
        }
        if (fin.defend > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_239", "  防御：{0}\n"), fin.defend);
        }
        if (fin.agi > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_241", "  兵器：{0}\n"), fin.agi);
        }
        if (fin.str > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_243", "  外功：{0}\n"), fin.str);
        }
        if (fin.mag > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_245", "  内功：{0}\n"), fin.mag);
        }
        if (fin.weapon_resistance > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_247", "  兵器免伤：{0}\n"), fin.weapon_resistance);
        }
        if (fin.surgery_resistance > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_249", "  外功免伤：{0}\n"), fin.surgery_resistance);
        }
        if (fin.magic_resistance > 0) {
            sInfo += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_251", "  内功免伤：{0}\n"), fin.magic_resistance);
        }

        GameObject goModel = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
        TipDlg tip = goModel.GetComponent<TipDlg>();
        // The tip is titled with the NPC name and anchored to the clicked hero item's "frame"
        // child.
        tip.SetData(info.name, sInfo,ctrl.transform.Find("frame"));
    }

    /// <summary>
    /// Sums the fight neili of all NPCs again, the same way SetData does, to decide whether the
    /// player may start this battle.
    /// </summary>
    private void OnBattleClick()
    {
        //内力限制
        int mNeili = 0;
        NpcInfo tmpInfo = null;
        FightInfo tmpFInfo = null;
        for (int i = 0; i < stageInfo.Npcs.Count; i++) {
            tmpInfo = ConfigMgr.Instance.GetNpcInfo(stageInfo.Npcs[i]);
            tmpFInfo = ConfigMgr.Instance.GetFightInfo(tmpInfo.fight_id);
            mNeili += tmpFInfo.neili;
        }

        // The gate applies only when the NPC total reaches 500000. The player's base neili must
        // then be at least 45% of that total. For a total of 1000000 the requirement is 450000, so
        // a player at 400000 is refused.
        if (mNeili >= 500000) {
            int pNeili = PlayerMgr.Instance.Player.Profile.GetNeiliVal_base();
            float rNeili = mNeili * 0.45f;
            if ((pNeili * 1f) < rNeili) {
                // Finds the tier for the required value and then the tier after it, which the
                // message names as the target. If either lookup returns null, a message without a
                // tier name is shown.
                NeiliInfo cInfo = ConfigHelper.GetNeiliInfo(Mathf.RoundToInt(rNeili));
                if (cInfo != null) {
                    cInfo = ConfigHelper.GetNextNeili(cInfo.id);
                }
                if (cInfo != null) {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("魔力严重不足\n将魔力境界提升至<color=#ff696b>"+ConfigHelper.GetNeiliDesc(cInfo)+"</color>再来挑战");
                }
                else
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("魔力严重不足\n将魔力境界提升至后再来挑战");
                }
                // Returning here keeps OnBattle from running when the player is below the
                // requirement.
                return;
            }
        }
        OnBattle();
    }

    /// <summary>
    /// Returns without doing anything when there is no player. Otherwise the player's team holds a
    /// single hero token, and the enemy list holds each NPC id as a string.
    /// </summary>
    private void OnBattle()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        if (player == null) return;

        List<string> myTeam = new List<string>();
        myTeam.Add(player.HeroMgr.GetHeroToken());

        List<string> enemy = new List<string>();
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            enemy.Add(stageInfo.Npcs[i].ToString());
        }

        // The battle is run to its end before its report is read, so the data passed to BattleDlg
        // already holds the full result.
        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, myTeam, enemy, false, true);
        battle.RunBattle();

        Dbase data = battle.report.GetData();
        data.Add("stageId", stageInfo.id);
        data.Add("stageType", stageInfo.type);
        data.Add("cid", cid);      //章节
        // Adds the stage and chapter ids, the stage type, forbid_jump and a fixed type of 1 to the
        // report that BattleDlg receives.
        data.Add("type", 1);
        data.Add("forbid_jump", stageInfo.forbid_jump);

        GameObject goBattleDlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        BattleDlg dlg = goBattleDlg.GetComponent<BattleDlg>();
        dlg.SetData(data);

        // The preview is hidden only after BattleDlg has been opened and filled.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示进度
    /// </summary>
    private void ShowProgress()
    {
        // The progress control is created on first use as a child of this dialog and reused after
        // that.
        if (goProgress == null) {
            goProgress = DlgMgr.Instance.LoadDlg("Ctrl/ProgressItem", transform).GetComponent<ProgressItemCtrl>();
        }
        List<int> list = ConfigHelper.GetCellLevels(cid);
        // The position of this stage in the chapter's stage list is the progress shown. For list
        // [a, b, c] with this stage b, SetData gets 3 and 1.
        int index = list.IndexOf(stageInfo.id);

        goProgress.SetData(list.Count, index);
    }
}
