/*
 * Shows the summary after a planned run: the summed rewards and fatigue of the executed courses,
 * the player's fatigue bar and any skills that leveled up. SetData receives the course ids,
 * upgraded skill ids and run mode, totals rewards per bonus type, then builds the reward lines,
 * the endless tip and the fatigue bar. In endless mode, once ScheduleTimes reaches 15, a countdown
 * can continue on its own. Continuing hides this dialog and reopens PlanDlg through DlgMgr,
 * calling its SetData.
 */
using Swift;
using Game.Config;
using DraroTia.Business;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanEndTipDlg : MonoBehaviour
{
    Transform tfPropList;
    GameObject goPropItem;
    Image imgBg;
    Button btnAgain;
    GameObject goUpLevel;
    Transform tfSkillList;
    GameObject goSkillItem;
    Text txtEndlessTip;
    GameObject goFatigue;
    Slider sdFatigue;
    Button btnBack;
    SkipCtrl skipArrow;

    /// <summary>
    /// Run mode from the caller; 1 lets ShowEndlessPlan start the auto-skip countdown.
    /// </summary>
    int ExecuteMode;

    /// <summary>
    /// Binds the controls once; the back button just hides the dialog.
    /// </summary>
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfPropList = pair.GetCtrlComponent<Transform>("tfPropList");
        goPropItem = pair.GetCtrl("goPropItem");
        imgBg = pair.GetCtrlComponent<Image>("imgBg");
        btnAgain = pair.GetCtrlComponent<Button>("btnAgain");
        btnAgain.onClick.AddListener(OnBtnAgainClick);

        goUpLevel = pair.GetCtrl("goUpLevel");
        tfSkillList = pair.GetCtrlComponent<Transform>("tfSkillList");
        goSkillItem = pair.GetCtrl("goSkillItem");

        txtEndlessTip = pair.GetCtrlComponent<Text>("txtEndlessTip");

        goFatigue = pair.GetCtrl("goFatigue");
        sdFatigue = pair.GetCtrlComponent<Slider>("sdFatigue");
        btnBack = pair.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(() => { gameObject.SetActive(false); });
        skipArrow = pair.GetCtrlComponent<SkipCtrl>("goSkip");
    }

    /// <summary>
    /// From six runs on, the again button replaces the back button. Rewards come per course from
    /// bnCommonHelper.GetCourseReward for the player's current state and are summed by bonus type,
    /// so two courses giving 10 each of one type show 20. Type 24 lines get SkillExpAdd added once
    /// per line, as in PlanDlg.
    /// </summary>
    public void SetData(List<int> CidList, List<int> lstUpLevel, int exeMode)
    {
        this.ExecuteMode = exeMode;

        if (PlayerMgr.Instance.Player.StatisticProfile.ScheduleTimes >= 6)
        {
            btnAgain.gameObject.SetActive(true);
            btnBack.gameObject.SetActive(false);
        }
        else
        {
            btnAgain.gameObject.SetActive(false);
            btnBack.gameObject.SetActive(true);
        }

        // The arrow starts hidden; only the endless branch of ShowEndlessPlan calls
        // SetData_AutoSkip on it.
        skipArrow.HideArrow();

        Dictionary<int, int> dicData = new Dictionary<int, int>();
        CourseInfo c;
        List<RewardInfo> lstReward;
        int bonusType = 0;
        int fatigue = 0;
        for (int i = 0; i < CidList.Count; i++)
        {
            c = ConfigMgr.Instance.GetCourseInfo(CidList[i]);
            fatigue += c.add_fatigue;
            lstReward = ConfigHelper.GetRewardList(bnCommonHelper.GetCourseReward(PlayerMgr.Instance.Player, c));
            int add = 0;
            for (int k = 0; k < lstReward.Count; k++)
            {
                bonusType = lstReward[k].reward_type;
                add = lstReward[k].reward_count;
                if (bonusType == 24)
                {
                    add += PlayerMgr.Instance.Player.Profile.SkillExpAdd;
                }
                if (dicData.ContainsKey(bonusType))
                {
                    dicData[bonusType] += add;
                }
                else
                {
                    dicData.Add(bonusType, add);
                }
            }
        }

        // Total fatigue goes in last under bonus type 100, which AddItem draws in red.
        dicData.Add(100, fatigue);

        GameObjectUtil.ClearChildren(tfPropList);
        foreach (var v in dicData)
        {
            AddItem(v.Key, v.Value);
        }

        ShowEndlessPlan();
        SetFatigue();

        // The upgrade section shows only with at least one upgraded skill; the first time,
        // GuideDlg opens the skill rule guide and the UpgradeSkill flag is set so it does not open
        // again.
        if (lstUpLevel == null || lstUpLevel.Count == 0)
        {
            goUpLevel.SetActive(false);
        }
        else
        {
            goUpLevel.SetActive(true);
            GameObjectUtil.ClearChildren(tfSkillList);
            for (int i = 0; i < lstUpLevel.Count; i++)
            {
                AddSkillItem(lstUpLevel[i]);
            }
            if (!RedPointHelper.Instance.CheckKnown("UpgradeSkill"))
            {
                var dlg = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle).GetComponent<GuideDlg>();
                dlg.SetData((int)GuideId.GuideSkillRule);
                RedPointHelper.Instance.SetKnown("UpgradeSkill");
            }
        }
    }

    /// <summary>
    /// Zero amounts add no line, so a run without fatigue shows no fatigue entry; type 100 uses red
    /// and the rest use #cefbde.
    /// </summary>
    void AddItem(int rewardType, int num)
    {
        if (num == 0)
        {
            return;
        }
        GameObject goItem1 = GameObjectUtil.CreateItem(goPropItem, tfPropList);
        if (goItem1 != null)
        {
            string strTemp = string.Empty;
            if (rewardType == 100)
            {
                strTemp = "{0} <color=red>+{1}</color>";
            }
            else
            {
                strTemp = "{0} <color=#cefbde>+{1}</color>";
            }
            goItem1.GetComponent<Text>().text = string.Format(strTemp, BonusType.GetBonusName(rewardType), num);
        }
    }

    /// <summary>
    /// Shows the grade before and after the upgrade: a skill now at grade 4 shows 3 and 4 through
    /// the PlanEndTipDlg_7 text. A missing skill config fills the item with a not-found name and
    /// zeros.
    /// </summary>
    void AddSkillItem(int skillID)
    {
        GameObject goItem1 = GameObjectUtil.CreateItem(goSkillItem, tfSkillList);
        if (goItem1 != null)
        {
            SkillInfo info = ConfigMgr.Instance.GetSkillInfo(skillID);
            if (info != null)
            {
                RankInfo r = ConfigMgr.Instance.GetRankInfo(info.rank);
                goItem1.transform.Find("Name").GetComponent<Text>().text = string.Format("<color=#{0}>{1}</color>", r.color, info.name);
                goItem1.transform.Find("Small/val").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("PlanEndTipDlg_7"), (info.grade - 1).ToString());
                goItem1.transform.Find("Big/val").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("PlanEndTipDlg_7"), (info.grade).ToString());
                goItem1.transform.Find("Reward/Desc").GetComponent<Text>().text = info.reward_desc;
            }
            else
            {
                goItem1.transform.Find("Name").GetComponent<Text>().text = LanguageMgr.Instance.GetText("PLANENDTIPDLG_158", "找不到技能");
                goItem1.transform.Find("Small/val").GetComponent<Text>().text = "0";
                goItem1.transform.Find("Big/val").GetComponent<Text>().text = "0";
                goItem1.transform.Find("Reward/Desc").GetComponent<Text>().text = "";
            }
        }
    }

    /// <summary>
    /// Below age 10 the tip is empty. rest is 15 minus ScheduleTimes; while positive it shows the
    /// runs left, e.g. 11 runs leave 4. At 0 or below, endless mode hands SkipCtrl
    /// OnBtnSkipArrowClick, OnCountDown and a count of 5, while a normal run just clears the tip.
    /// </summary>
    void ShowEndlessPlan()
    {
        if (PlayerMgr.Instance.Player.Profile.Age >= 10)
        {
            int rest = 15 - PlayerMgr.Instance.Player.StatisticProfile.ScheduleTimes;
            if (rest <= 0)
            {
                if (ExecuteMode == 1)
                {
                    skipArrow.SetData_AutoSkip(OnBtnSkipArrowClick, OnCountDown, 5);
                }
                else
                {
                    txtEndlessTip.text = string.Empty;
                }
            }
            else
            {
                txtEndlessTip.text = string.Format(LanguageMgr.Instance.GetText("PLANENDTIPDLG_182", "再练功{0}轮，可开启<color=#CEFBDE>【连续练功】</color>功能"), rest);
            }
        }
        else
        {
            txtEndlessTip.text = string.Empty;
        }
    }

    /// <summary>
    /// The bar hides at zero fatigue but is still filled. Fill is fatigue over the phase limit plus
    /// FatigueLimitAdd, so 90 of 120 gives 0.75; at or over the limit the fill turns red, the same
    /// threshold at which PlanDlg's OnExecute opens PlanUseDrugDlg.
    /// </summary>
    private void SetFatigue()
    {
        var p = PlayerMgr.Instance.Player;
        if (p.Profile.Fatigue == 0)
        {
            goFatigue.SetActive(false);
        }
        else
        {
            goFatigue.SetActive(true);
        }
        var pi = ConfigMgr.Instance.GetPhaseInfo(p.Profile.Phase);
        int limit = pi.fatigue_limit + p.Profile.FatigueLimitAdd;
        // Multiplying by 1f forces float division; integer division would leave the slider at 0
        // below the limit.
        sdFatigue.value = p.Profile.Fatigue * 1f / limit;
        if (p.Profile.Fatigue < limit)
        {
            sdFatigue.fillRect.GetComponent<Image>().color = Color.white;
        }
        else
        {
            sdFatigue.fillRect.GetComponent<Image>().color = Color.red;
        }
        sdFatigue.transform.Find("progressTxt").GetComponent<Text>().text = string.Format("{0} / {1}", p.Profile.Fatigue, limit);
    }

    private void OnCountDown(int time)
    {
        txtEndlessTip.text = string.Format(LanguageMgr.Instance.GetText("PLANENDTIPDLG_210", "<color=#FFF773FF><size=40>{0}</size></color> 秒后开始下一轮练功"), time);
    }

    void OnBtnAgainClick()
    {
        Continue();
    }

    void OnBtnSkipArrowClick()
    {
        Continue(true);
    }

    /// <summary>
    /// Hides this dialog and reopens PlanDlg; auto is true only on the countdown path, which makes
    /// PlanDlg's SetData start an endless run with the restored picks, while the again button only
    /// restores them.
    /// </summary>
    void Continue(bool auto = false)
    {
        gameObject.SetActive(false);
        var dlg = DlgMgr.Instance.ShowDlg("PlanDlg", DlgGroup.Middle);
        if (dlg != null)
        {
            dlg.GetComponent<PlanDlg>().SetData(auto);
        }
    }
}
