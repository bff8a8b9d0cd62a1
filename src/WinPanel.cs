// WinPanel
using DraroTia.Business;
using DraroTia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Game.Config;
using DraroTia.Battle;

public class WinPanel : MonoBehaviour
{
    void Awake()
    {
        UICtrlPair comp = GetComponent<UICtrlPair>();
        txtContinue = comp.GetCtrlComponent<Text>("txtcontinue");
        bonusContent = comp.GetCtrlComponent<Transform>("BonusLst");
        txtBattleTip = comp.GetCtrlComponent<Text>("txtBattleTip");
        bonusPanel = comp.GetCtrl("bonusPanel");

        nextBtn = comp.GetCtrlComponent<Button>("NextBtn");
        nextBtn.onClick.AddListener(OnNextBtnClick);
        txtContinue.text = string.Format(LanguageMgr.Instance.GetText("WINPANEL_31", "点击屏幕继续"));
        // Loaded once and reused for every reward row that SetData builds.
        bonusPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");

        goSkip = comp.GetCtrlComponent<SkipCtrl>("goSkip");
    }

    public void SetData(Dbase wpDb)
    {
        txtContinue.text = string.Format(LanguageMgr.Instance.GetText("WINPANEL_78", "点击屏幕继续"));
        // pvp acts as a flag: 1 shows the battle tip, while 0 shows the reward panel and starts
        // the auto-skip countdown.
        pvp = wpDb.QueryInt("pvp");
        stage = wpDb.QueryInt("stage");
        var player = PlayerMgr.Instance.Player;

        cType = wpDb.QueryInt("type");
        // cType and cid are kept for OnNextBtnClick and OnBattle, which pick and start the next
        // stage of this cell.
        cid = wpDb.QueryInt("cid");

        var bonusLst = wpDb.QueryList<Dbase>("bonusLst");

        nextBtn.gameObject.SetActive(false);
        txtBattleTip.gameObject.SetActive(pvp == 1);
        bonusPanel.SetActive(pvp == 0);

        List<Dbase> heroRewards = new List<Dbase>();
        // Old reward rows are removed first, so repeated calls do not pile up items.
        GameObjectUtil.ClearChildren(bonusContent);
        if (bonusLst != null)
        {
            foreach (var bonus in bonusLst)
            {
                int type = bonus.QueryInt("type");
                int num = bonus.QueryInt("num");
                int para = bonus.QueryInt("para");
                var itemGo = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
                BonusCtrl bonusCtrl = itemGo.GetComponent<BonusCtrl>();
                bonusCtrl.SetData(type, num, para, "", HeroItemState.Normal);

                // Type 21 rewards are listed here and are also collected for a separate BonusDlg
                // shown on top of this panel.
                if (type == 21)
                {
                    heroRewards.Add(bonus);
                }
            }
        }

        if (heroRewards.Count > 0)
        {
            DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>().SetData(heroRewards, "", false);
        }

        goSkip.gameObject.SetActive(pvp == 0);
        if (pvp == 0)
        {
            // SkipCtrl gets 5 as its count; it reports time through OnCountDown, which rewrites
            // the continue text, and finishes through OnNextBtnClick.
            goSkip.SetData_AutoSkip(() => OnNextBtnClick(), (t) => OnCountDown(t), 5);
        }
    }

    private void OnBattle(StageInfo stageInfo)
    {
        var player = PlayerMgr.Instance.Player;
        if (player == null)
        {
            return;
        }

        List<string> batHeroTokenLst = new List<string>();
        // Only one hero token from the hero manager takes part, and the stage's NPC gids are
        // passed as strings.
        batHeroTokenLst.Add(player.HeroMgr.GetHeroToken());
        List<string> npcGidLst = new List<string>();
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            npcGidLst.Add(stageInfo.Npcs[i].ToString());
        }

        var battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, batHeroTokenLst, npcGidLst, false, true);
        // The battle runs to completion here, before any dialog is shown; its report, extended
        // with stage id, type, cid and forbid_jump, is what BattleDlg receives.
        battle.RunBattle();

        var res = battle.report.GetData();

        res.Add("stageId", stageInfo.id);
        res.Add("type", cType);
        res.Add("cid", cid);
        res.Add("forbid_jump", stageInfo.forbid_jump);

        DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>().SetData(res);
    }

    private void OnNextBtnClick()
    {
        var player = PlayerMgr.Instance.Player;
        // SummaryDlg is hidden even when no next battle follows.
        DlgMgr.Instance.HideDlg("SummaryDlg");
        var cell = player.Profile.Cells;
        // If the entry for cid in Cells reads 0, the method stops here and no further stage is
        // started.
        if (cell.QueryInt(cid.ToString()) == 0)
        {
            return;
        }
        var stage = bnCommonHelper.GetNextStageInfoInCell(player, cid);
        // When the cell has no next stage, the flow simply ends.
        if (stage != null)
        {
            OnBattle(stage);
        }
    }

    private void OnCountDown(int time)
    {
        txtContinue.text = string.Format(LanguageMgr.Instance.GetText("WINPANEL_201_1", "（ <color=#FFF773FF><size=40>{0}</size></color> 秒后进入下一关 ）"), time.ToString());
    }

    private GameObject bonusPrefab;
    private GameObject bonusPanel;
    private Transform bonusContent;
    private Button nextBtn;
    private Text txtContinue;
    private SkipCtrl goSkip;
    private Text txtBattleTip;
    private int pvp;
    private int cType;
    private int cid;
    private int stage;
}
