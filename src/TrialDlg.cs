/*
 * Trial dialog. SetData stores a cell and trial id, and ShowInfo fills the title, rewards,
 * required rank, probabilities and category icons from the trial config. RefreshState re-checks
 * the chosen skills against those requirements whenever the skill panel changes. The confirm
 * button sends the selection to the server, shows any returned rewards, rebuilds the view, and
 * shows a tip if the trial has a meditation-type reward. Fields set in Awake and the category
 * check map built in ShowInfo serve all later calls, so ShowInfo must run before categories can be
 * marked.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Swift;
using System.Collections.Generic;
using Game.Config;
using Swift.Server;
using DraroTia.Business;
using Connection.Rpc.Touch;

public class TrialDlg : MonoBehaviour
{
    Text titleTxt, descTxt, qualityTxt;
    Text probTxt2, probTxt3, txtTimes;
    GameObject categoryPrefab, bonusPrefab;
    GameObject prop2, prop3, completeOb;
    GameObject goRefreshTime;

    Transform bonusContent, categoryContent;
    Image quality, qualityCheck, probCheck2, probCheck3;

    Button btnGift, btnInfo, confirmBtn;
    Text txtQuality;

    TrialSkillPanel skillPanel;
    Dictionary<int, Image> catCheckDic = new Dictionary<int, Image>();

    TrialInfo info;

    void Awake()
    {
        // Every control is looked up by name from this object's UICtrlPair, so the prefab's
        // control names must match these strings.
        var pair = GetComponent<UICtrlPair>();

        titleTxt = pair.GetCtrlComponent<Text>("TitleTxt");
        descTxt = pair.GetCtrlComponent<Text>("descTxt");
        qualityTxt = pair.GetCtrlComponent<Text>("QualityTxt");
        probTxt2 = pair.GetCtrlComponent<Text>("ProbTxt2");
        probTxt3 = pair.GetCtrlComponent<Text>("ProbTxt3");
        txtTimes = pair.GetCtrlComponent<Text>("txtTimes");

        quality = pair.GetCtrlComponent<Image>("Quality");
        qualityCheck = pair.GetCtrlComponent<Image>("QualityCheck");
        probCheck2 = pair.GetCtrlComponent<Image>("ProbCheck2");
        probCheck3 = pair.GetCtrlComponent<Image>("ProbCheck3");

        bonusContent = pair.GetCtrlComponent<Transform>("BonusLst");
        categoryContent = pair.GetCtrlComponent<Transform>("CategoryLst");

        prop2 = pair.GetCtrl("Prob2");
        prop3 = pair.GetCtrl("Prob3");
        categoryPrefab = pair.GetCtrl("CategoryItem");
        completeOb = pair.GetCtrl("Complete");

        skillPanel = pair.GetCtrlComponent<TrialSkillPanel>("Skill");
        // Any skill change re-runs the requirement check.
        skillPanel.onSkillChanged = RefreshState;

        btnInfo = pair.GetCtrlComponent<Button>("InfoBtn");
        btnInfo.onClick.AddListener(OnBtnInfo);

        confirmBtn = pair.GetCtrlComponent<Button>("ConfirmBtn");
        confirmBtn.onClick.AddListener(delegate {
            // Request type 3 carries the cell and trial ids from the last SetData and the current
            // skill list.
            Dbase data = new Dbase();
            data.Add("type", 3);
            data.Add("cid", cellId);
            data.Add("tid", trialId);
            data.Add("skills", skillPanel.Skills);

            GameSession.Instance.SendAsyn(MsgID.CMD_EXPLORE, data, delegate (Dbase res) {
                // On failure, only the server description is shown and the view stays as it was.
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }

                List<Dbase> bonus = res.QueryList<Dbase>("bonusLst");
                if (bonus.Count > 0)
                {
                    var dlg = DlgMgr.Instance.ShowDlg("BonusDlg");
                    var ctrl = dlg.GetComponent<BonusDlg>();
                    ctrl.SetData(bonus, "", false);
                }

                // After success the view is rebuilt from config; ShowInfo closes the dialog if the
                // player's value for this cell now reads 0.
                ShowInfo();
                ShowPassTip();

                if (!RedPointHelper.Instance.CheckKnown("TrialKnown"))
                    RedPointHelper.Instance.SetKnown("TrialKnown");
            }, true, 4000L, false);
        });

        var btnClear = pair.GetCtrlComponent<Button>("ClearBtn");
        btnClear.onClick.AddListener(delegate
        {
            ShowInfo();
        });

        var btnBack = pair.GetCtrlComponent<Button>("BackBtn");
        btnBack.onClick.AddListener(delegate
        {
            // Deactivates directly, the same effect as DlgMgr.HideDlg, so the cached instance
            // remains.
            gameObject.SetActive(false);
        });

        btnGift = pair.GetCtrlComponent<Button>("btnGift");
        btnGift.onClick.AddListener(OnBtnGift);

        var btnRank = pair.GetCtrlComponent<Button>("btnRank");
        btnRank.onClick.AddListener(delegate
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TRIALDLG_118", "暂未开放"));
        });

        // Registered once per instance; ShowInfo calls Perform on this key each time it fills the
        // view.
        RedPointMgr.Instance.Register("TrialDlg", transform);

        goRefreshTime = pair.GetCtrl("goRefreshTime");

        txtQuality = pair.GetCtrlComponent<Text>("QText");
    }

    void OnDestroy()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    int cellId, trialId;

    public void SetData(int cid, int tid)
    {
        // A zero trial id is rejected with a tip, and the previous ids and view are kept.
        if (tid == 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TRIALDLG_150", "奇遇id错误！"));
            return;
        }

        cellId = cid;
        trialId = tid;

        ShowInfo();
    }

    void ShowInfo()
    {
        // The player's Cells entry is keyed by the cell id as text. Reading 0 closes the dialog
        // without touching the rest.
        if (PlayerMgr.Instance.Player.Profile.Cells.QueryInt(cellId.ToString()) == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        info = ConfigMgr.Instance.GetTrialInfo(trialId);
        // A missing trial config shows the Complete marker and skips the rest, leaving info null
        // so RefreshState does nothing.
        completeOb.SetActive(info == null);
        if (info == null)
        {
            return;
        }

        skillPanel.SetData(info.use_grid);

        titleTxt.text = info.name;

        GameObjectUtil.ClearChildren(bonusContent);
        List<RewardInfo> lst = ConfigHelper.GetRewardList(info.reward_id);
        for (int i = 0; i < lst.Count; i++)
        {
            RewardInfo item = lst[i];
            // Reward items come through LoadDlg, so DlgMgr does not cache them, and a missing
            // prefab skips that reward.
            GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/BonusItem", bonusContent);
            if (go != null)
            {
                BonusCtrl ctrl = go.GetComponent<BonusCtrl>();
                Dbase data = BonusUtil.BuildBonus(item.reward_type, item.reward_count, item.reward_result_id);
                ctrl.SetData(data);
            }
        }

        prop2.SetActive(info.require_probability_2 > 0);
        prop3.SetActive(info.require_probability_3 > 0);
        // Probabilities are stored in hundredths of a percent, so 1250 shows "12.50%". A row whose
        // requirement is 0 is hidden.
        probTxt2.text = string.Format("{0:F2}%", info.require_probability_2 / (float)100);
        probTxt3.text = string.Format("{0:F2}%", info.require_probability_3 / (float)100);

        RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.require_rank);
        if (rank != null)
        {
            // The rank's color value is inserted as hex into a rich-text color tag.
            txtQuality.text = string.Format("<color=#{0}>{1}</color>", rank.color, rank.name);
        }
        else
        {
            txtQuality.text = string.Empty;
        }

        catCheckDic.Clear();
        GameObjectUtil.ClearChildren(categoryContent);
        for (int i = 0; i < info.Categories.Count; i++)
        {
            var go = GameObjectUtil.CreateItem(categoryPrefab, categoryContent);
            go.GetComponent<Image>().sprite = IconMgr.GetTrial(info.Categories[i].ToString());

            var ctrl = go.GetComponent<UICtrlPair>();
            var check = ctrl.GetCtrlComponent<Image>("Check");
            // Checks are keyed by category index, in the same order the icons are created, so
            // RefreshState can address them by index.
            catCheckDic[i] = check;
        }

        RefreshState();
        RedPointMgr.Instance.Perform("TrialDlg");
        ShowChallengeTimes();
    }

    void ShowChallengeTimes()
    {
        txtTimes.gameObject.SetActive(false);
        goRefreshTime.SetActive(false);
    }

    void RefreshState()
    {
        if (info == null) return;

        int quality, prop2, prop3;
        List<int> powerCats;
        bool ok = bnCommonHelper.CheckTrial(info, skillPanel.Skills, out quality,
            out prop2, out prop3, out powerCats);

        // Requires Skills to hold at least three slots. Each of the three red point entries is
        // told whether its slot holds 0.
        RedPointMgr.Instance.SetComp(ConfigMgr.Instance.GetRedPointInfo(
            4031), skillPanel.Skills[0] == 0);
        RedPointMgr.Instance.SetComp(ConfigMgr.Instance.GetRedPointInfo(
            4032), skillPanel.Skills[1] == 0);
        RedPointMgr.Instance.SetComp(ConfigMgr.Instance.GetRedPointInfo(
            4033), skillPanel.Skills[2] == 0);

        // A check shows when the computed value meets or exceeds the requirement.
        qualityCheck.gameObject.SetActive(quality >= info.require_rank_num);
        probCheck2.gameObject.SetActive(prop2 >= info.require_probability_2);
        probCheck3.gameObject.SetActive(prop3 >= info.require_probability_3);

        qualityTxt.text = string.Format("{0}/{1}", quality, info.require_rank_num);

        for (int i = 0; i < info.Categories.Count; i++)
        {
            // Removing each match makes duplicates count. With Categories [5, 5] and one 5 in
            // powerCats, only the first icon is checked.
            if (powerCats.Contains(info.Categories[i]))
            {
                catCheckDic[i].gameObject.SetActive(true);
                powerCats.Remove(info.Categories[i]);
            }
            else
            {
                catCheckDic[i].gameObject.SetActive(false);
            }
        }

        // Turning off raycastTarget on the button image stops clicks while the selection fails,
        // and the gray tint marks that state.
        confirmBtn.image.raycastTarget = ok;
        confirmBtn.image.color = ok ? Color.white : Color.gray;

        TweenScale ts = confirmBtn.GetComponent<TweenScale>();
        // Scale is reset to the tween's start before toggling, so a stopped tween leaves the
        // button at its from scale.
        confirmBtn.transform.localScale = ts.from;
        ts.enabled = ok;
    }

    void ShowPassTip()
    {
        // Reads the reward list again for the current trial id; only the first meditation reward
        // gets a tip.
        List<Dbase> lst
            = bnRewardHelper.GetRewards(ConfigMgr.Instance.GetTrialInfo(trialId)
            .reward_id);
        for (int i = 0; i < lst.Count; i++)
        {
            int type = lst[i].QueryInt("type");
            if (type == (int)Touch_Reward_Type.TRUI_REWARD_TYPE_TRIAL_MEDITATION)
            {
                // The count is scaled by 10000, so 25000 shows 2.5 in the per-minute tip.
                int num = lst[i].QueryInt("num");
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                    string.Format(LanguageMgr.Instance.GetText("TRIALDLG_246",
                    "心法点收益提升{0}/分"), num / 10000F));
                break;
            }
        }
    }

    void OnBtnGift()
    {
        // ShowDlg can return null when the prefab is missing, hence the check.
        GameObject obj = DlgMgr.Instance.ShowDlg("TaskDlg");
        if (obj != null)
        {
            TaskDlg dlg = obj.GetComponent<TaskDlg>();
            dlg.SetData();
        }
    }

    void OnBtnInfo()
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("RuleDlg");
        RuleDlg dlg = obj.GetComponent<RuleDlg>();
        // The rule dialog is told which rule set to show through RuleType.Trial.
        dlg.SetData((int)RuleType.Trial);
    }

    void OnTimesChanged(object oldval, object newva)
    {
        ShowChallengeTimes();
    }
}
