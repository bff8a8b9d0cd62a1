/*
 * Shows the idle-reward dialog. On enable it looks up the player's main-stage config, or the stage
 * after 0 when none is set, then shows the per-minute rate of each idle currency and lists the
 * rewards gathered since the last claim. A CountDownCtrl ticks the elapsed-time label and rebuilds
 * the reward list each minute. The get button asks the server for the rewards, shows them sorted
 * in BonusDlg and hides this dialog. The close button and a click on the background only hide it.
 */
using Game.Config;
using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Swift.Server;
using UnityEngine.EventSystems;
using DraroTia;
using DraroTia.Business;

public class AFKDlg : MonoBehaviour
{

    private Text timeTxt, moneyTxt,heroExpTxt,sectExpTxt,goldTxt,gongfaTxt,cardTxt,breadTxt,limitTxt;
    private GameObject bonusPrefab;
    private Transform bonusContent;
    private CountDownCtrl cdCtrl;
    private StageInfo stageInfo;

    /// <summary>
    /// Looks up each control by name through UICtrlPair, wires the buttons and creates the
    /// countdown once; OnEnable and the refresh methods rely on these fields being set here.
    /// </summary>
    void Awake()
    {
        UICtrlPair pair = gameObject.GetComponent<UICtrlPair>();
        timeTxt = pair.GetCtrlComponent<Text>("TimeVal");
        moneyTxt = pair.GetCtrlComponent<Text>("MoneyVal");
        goldTxt = pair.GetCtrlComponent<Text>("goldTxt");
        gongfaTxt = pair.GetCtrlComponent<Text>("gongfaTxt");
        cardTxt = pair.GetCtrlComponent<Text>("CardVal");
        breadTxt = pair.GetCtrlComponent<Text>("BreadVal");
        limitTxt = pair.GetCtrlComponent<Text>("txtLimit");
        bonusContent = pair.GetCtrlComponent<Transform>("Lst");

        pair.GetCtrlComponent<Button>("GetBtn").onClick.AddListener(OnGetBtn);
        pair.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(OnBackBtn);
        EventTriggerListener.Get(pair.GetCtrl("BG")).onPointerClick.AddListener((PointerEventData d)=> {
            OnBackBtn();
        });
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
        bonusPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
    }

    void OnEnable()
    {
        PlayerData p = PlayerMgr.Instance.Player;
        // With no player or no stage config, the method returns early and the dialog keeps
        // whatever it showed last.
        if(p == null)
            return;
        if (p.Profile.MainStage == 0)
        {
            stageInfo = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(0));
        }
        else
        {
            stageInfo = ConfigMgr.Instance.GetStageInfo(p.Profile.MainStage);
        }
        if (stageInfo == null)
            return;

        ShowBaseInfo();
        RefreshProduct();
    }

    public void SetData()
    {
        // The cap in seconds is the base maximum plus the player's bonus, and dividing by 3600
        // gives hours; for example 28800 + 3600 = 32400 s shows as 9.
        float limit = GlobalConst.AfkMaxTime + PlayerMgr.Instance.Player.GrowProfile.AFK_MaxTimeAdd;
        limit /= 3600.0f;
        limitTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_1"), limit);
    }

    void ShowBaseInfo()
    {
        PlayerData p = PlayerMgr.Instance.Player;
        // Each rate is divided by 10000 and multiplied by 60; for example an AFK_Money of 5000
        // gives 5000 / 10000 * 60 = 30.
        float mon = p.GrowProfile.AFK_Money / 10000.0f*60f;
        moneyTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_7"), mon);
        float gold = p.GrowProfile.AFK_Gem / 10000.0f*60f;
        goldTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_8"), gold);
        float gongfa = p.GrowProfile.AFK_GongfaPoint / 10000.0f * 60f;
        gongfaTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_9"), gongfa);
        float card = p.GrowProfile.AFK_DisbandCoin / 10000.0f * 60f;
        cardTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_9"), card);
        float bread = p.GrowProfile.AFK_Bread / 10000.0f * 60f;
        breadTxt.text = string.Format(LanguageMgr.Instance.GetText("AFKDlg_9"), bread);

    }

    void RefreshProduct()
    {
        ShowProduct();
        PlayerData p = PlayerMgr.Instance.Player;
        // The countdown ends 60000 ms from now. Each tick recomputes the seconds since the last
        // claim, clamped to the range 0 to the cap. When the countdown finishes it calls this
        // method again, so the reward list is rebuilt once a minute while the dialog is enabled.
        cdCtrl.SetData(TimeUtil.GetTime() + 60000, (t) => {
            long last = (TimeUtil.GetTime() - p.Profile.AFKLastGetTime) / 1000;
            if (last > GlobalConst.AfkMaxTime + p.GrowProfile.AFK_MaxTimeAdd)
                last = GlobalConst.AfkMaxTime + p.GrowProfile.AFK_MaxTimeAdd;
            if (last < 0)
                last = 0;
            timeTxt.text = DlgHelper.GetTimeDesc(last);
        }, () => {
            RefreshProduct();
        });
    }

    void ShowProduct()
    {
        PlayerData p = PlayerMgr.Instance.Player;
        long cur = TimeUtil.GetTime();
        long last = p.Profile.AFKLastGetTime;
        // Seconds since the last claim, capped at the same maximum that the time label uses.
        long dis = (cur - last) / 1000;
        if (dis > GlobalConst.AfkMaxTime + p.GrowProfile.AFK_MaxTimeAdd)
        {
            dis = GlobalConst.AfkMaxTime + p.GrowProfile.AFK_MaxTimeAdd;
        }
        // Old items are removed before new ones are added, so repeated refreshes do not stack
        // duplicates.
        GameObjectUtil.ClearChildren(bonusContent);
        // Counts whole cycles only, truncated: 7200 s with a 600 s cycle gives 12, and a partial
        // cycle adds nothing.
        int times = (int)(dis * 1.0 / GlobalConst.AfkCycleTime);
        AddContentItems(bnCommonHelper.GetAFKProduct(p), times);
    }

    void AddContentItems(Dictionary<int, float> dic, int amp)
    {
        foreach (KeyValuePair<int,float> kv in dic)
        {
            int type = kv.Key;
            // The per-cycle amount times the cycle count, truncated to int; for example 2.5 * 12 =
            // 30. Entries that truncate to 0 get no item.
            int value = (int)(kv.Value*amp);
            if(value > 0)
            {
                BonusCtrl bo = GameObjectUtil.CreateItem(bonusPrefab, bonusContent).GetComponent<BonusCtrl>();
                if(type==BonusType.Bread)
                    bo.SetData(type, value, 3030,"",HeroItemState.Normal);
                else
                    bo.SetData(type, value, 0,"", HeroItemState.Normal);
            }
        }
    }


    #region 事件
    void OnGetBtn()
    {
        Swift.Lib.Dbase para = new Swift.Lib.Dbase();
        // Sends an empty argument set. On failure only a tip is shown and the dialog stays open.
        // It also stays open when the reply has no bonusLst entries.
        GameSession.Instance.SendAsyn(MsgID.CMD_AFK_GET, para, (res) => {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            List <Swift.Lib.Dbase> lst = res.QueryList<Swift.Lib.Dbase>("bonusLst");
            if(lst != null && lst.Count > 0)
            {
                BonusDlg dlg = DlgMgr.Instance.ShowDlg("BonusDlg").GetComponent<BonusDlg>();
                // The list is sorted before it is handed over, so BonusDlg shows the order that
                // Sort gives.
                lst.Sort(Sort);
                dlg.SetData(lst,"",false);
                gameObject.SetActive(false);
            }
        },true,4000,false);
    } 

    /// <summary>
    /// Entries of type 22 go after entries of any other type, and two non-22 entries compare equal.
    /// When both entries are type 22, they are ordered by the ascending level_id of the item config
    /// named in para. For example, x of type 22 and y of type 5 give ret = 1, so x goes after y.
    /// </summary>
    private int Sort(Swift.Lib.Dbase x,Swift.Lib.Dbase y)
    {
        int tx = x.QueryInt("type");
        int ty = y.QueryInt("type");
        int ret = 0;
        if(tx == 22)
            ret ++;
        if(ty == 22)
            ret --;
        if(tx != 22 || ty != 22)
            return ret;
        int lx = x.QueryInt("para");
        int ly = y.QueryInt("para");
        ItemInfo cx = ConfigMgr.Instance.GetItemInfo(lx);
        ItemInfo cy = ConfigMgr.Instance.GetItemInfo(ly);
        return cx.level_id.CompareTo(cy.level_id);
    }

    void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
    #endregion

}
