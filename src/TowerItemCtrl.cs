/*
 * Drives one stage row of a tower list. Awake finds the children, wires the bonus and battle
 * buttons and loads the hero item prefab. SetData marks the stage as passed, locked or current by
 * comparing its id with nextTower, lists NPC items only for the current stage, and caches the
 * stage rewards for the bonus button. A click on an NPC item builds a stat tooltip from that NPC's
 * fight config. The battle button runs a battle against the stage NPCs at once and opens the
 * battle dialog with a report tagged with stage and cid data.
 */
using Game.Config;
using DraroTia;
using DraroTia;
using DraroTia.Battle;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TowerItemCtrl : MonoBehaviour
{

    /// <summary>
    /// Cached in Awake and exposed through Trans.
    /// </summary>
    private Transform trans;
    public Transform Trans { get { return trans; } }

    private GameObject passOb;
    private GameObject lockOb;
    private GameObject fightOb;
    private GameObject BattleBtnOb;

    private Text stageTxt;

    private GameObject npcPrefab;
    private Transform npcContent;

    private StageInfo stageInfo;
    /// <summary>
    /// Stored by SetData and copied into the battle report under the key cid.
    /// </summary>
    private int cid;//关口


    void Awake()
    {
        trans = GetComponent<Transform>();

        var ctrl_pair = GetComponent<UICtrlPair>();
        passOb = ctrl_pair.GetCtrl("Pass");
        lockOb = ctrl_pair.GetCtrl("Lock");
        fightOb = ctrl_pair.GetCtrl("Fight");
        BattleBtnOb = ctrl_pair.GetCtrl("BattleBtn");

        stageTxt = ctrl_pair.GetCtrlComponent<Text>("StageTxt");
        npcContent = ctrl_pair.GetCtrlComponent<Transform>("NpcLst");

        var bonusBtn = ctrl_pair.GetCtrlComponent<Button>("BonusBtn");
        bonusBtn.onClick.AddListener(() =>
        {
            // The bonus button does nothing until SetData has been given a stage.
            if (stageInfo == null) return;

            BonusDlg bonusDlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>();
            // bonusLst comes from the last SetData; before that, the field initializer gives an
            // empty list.
            bonusDlg.SetData(bonusLst);
        });

        var battleBtn = ctrl_pair.GetCtrlComponent<Button>("BattleBtn");
        battleBtn.onClick.AddListener(OnBattle);


        // Loaded once here and reused for every NPC item that SetData creates.
        npcPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
    }

    public void SetData(StageInfo stageInfo, int nextTower, int cid)
    {
        // Stored before the null check, so a null stage still replaces the old one and disables
        // the bonus button, while the markers and NPC list keep what an earlier call drew.
        this.stageInfo = stageInfo;
        this.cid = cid;//现在的关口

        if (stageInfo == null) return;
        PlayerData player = PlayerMgr.Instance.Player;

        // Exactly one marker is active; with nextTower 5, stage 3 shows passed, stage 5 shows
        // fight and stage 7 shows locked.
        passOb.SetActive(stageInfo.id < nextTower);
        lockOb.SetActive(stageInfo.id > nextTower);
        fightOb.SetActive(stageInfo.id == nextTower);

        BattleBtnOb.GetComponent<TweenScale>().enabled = true;
        stageTxt.text = stageInfo.process_desc;

        // Cleared on every call but refilled only for the current stage, so passed and locked rows
        // show no NPCs.
        GameObjectUtil.ClearChildren(npcContent);
        if (stageInfo.id == nextTower)
        {
            for (int k = 0; k < stageInfo.Npcs.Count; k++)
            {
                // Each item gets OnHeroItemClick as its callback, which receives the NPC id and
                // the clicked item.
                GameObjectUtil.CreateItem(npcPrefab, npcContent)
                    .GetComponent<HeroItemCtrl>().SetNpc_Tmp(stageInfo.Npcs[k], OnHeroItemClick);
            }
        }

        // Rewards are resolved here so that a bonus click needs no config lookup.
        bonusLst = bnRewardHelper.GetRewards(stageInfo.reward_id);
    }

    private List<Dbase> bonusLst = new List<Dbase>();

    private void OnHeroItemClick(int id, HeroItemCtrl ctrl)
    {
        var npc = ConfigMgr.Instance.GetNpcInfo(id);
        var fight = ConfigMgr.Instance.GetFightInfo(npc.fight_id);

        string s = string.Empty;
        // Each stat line is added only when its value is above zero; with hp 1200 and attack 0,
        // only the hp line appears. The localized text acts as the format string for {0}.
        if (fight.quick > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_256", "  先攻：{0}\n"), fight.quick);
        if (fight.hp > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_235", "  气血：{0}\n"), fight.hp);
        if (fight.attack > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_237", "  攻击：{0}\n"), fight.attack);
        if (fight.defend > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_239", "  防御：{0}\n"), fight.defend);
        if (fight.agi > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_241", "  兵器：{0}\n"), fight.agi);
        if (fight.str > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_243", "  外功：{0}\n"), fight.str);
        if (fight.mag > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_245", "  内功：{0}\n"), fight.mag);
        if (fight.weapon_resistance > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_247", "  兵器免伤：{0}\n"), fight.weapon_resistance);
        if (fight.surgery_resistance > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_249", "  外功免伤：{0}\n"), fight.surgery_resistance);
        if (fight.magic_resistance > 0)
            s += string.Format(LanguageMgr.Instance.GetText("STAGEVIEWDLG_251", "  内功免伤：{0}\n"), fight.magic_resistance);




        // The tooltip is anchored at the clicked item's child named frame.
        DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle).GetComponent<TipDlg>().SetData(
            npc.name, s, ctrl.transform.Find("frame"));
    }

    private void OnBattle()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        // With no player loaded, the click does nothing.
        if (player == null) return;

        //英雄
        List<string> heroToken1 = new List<string>() { player.HeroMgr.GetHeroToken() };

        //召唤兽怪
        List<string> heroToken2 = new List<string>();
        // Each stage NPC id becomes one opposing token in string form, in the order the stage
        // lists them.
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            heroToken2.Add(stageInfo.Npcs[i].ToString());
        }

        var battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, heroToken1, heroToken2, false, true);
        // The battle is resolved at once, before any UI opens, so the report is complete when it
        // is read just below.
        battle.RunBattle();

        Dbase report = battle.report.GetData();
        // Stage fields go into the report so that the battle dialog knows which stage and
        // checkpoint the fight belongs to.
        report.Add("stageId", stageInfo.id);
        report.Add("stageType", stageInfo.type);

        report.Add("type", 2);

        report.Add("cid", cid);


        report.Add("forbid_jump", stageInfo.forbid_jump);

        DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>().SetData(report);
    }



}
