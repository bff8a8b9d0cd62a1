/*
 * One row of the skill picker. SetData fills in the name, category, energy cost and icon for a
 * Skill, picks which of two buttons to show, and computes a trigger rate against a preceding
 * skill. Either button hands the row's Skill back through the callback given to SetData.
 */
using UnityEngine;
using DraroTia.Business;
using Game.Config;
using System;
using UnityEngine.UI;
using DraroTia;
using Game;

public class DlgSelectSkill_Item : MonoBehaviour
{
    SkillItemCtrl icon;
    Text txtName;
    Text txtType;

    GameObject goReplace;
    HeroItemCtrl hero;
    Button btnReplace;
    Button btnWear;

    /// <summary>
    /// Public so FilterList in DlgSelectSkill can read the row's skill category.
    /// </summary>
    public Skill skill;

    GameObject triggerOb;//触发率

    Action<Skill> OnSelected;

    // Use this for initialization
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");

        icon = pair.GetCtrlComponent<SkillItemCtrl>("icon");

        goReplace = pair.GetCtrl("replace");
        hero = pair.GetCtrlComponent<HeroItemCtrl>("hero");
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        // Both buttons share OnBtnClick, so wearing and replacing report the same selection.
        btnReplace.onClick.AddListener(OnBtnClick);

        btnWear = pair.GetCtrlComponent<Button>("btnwear");
        btnWear.onClick.AddListener(OnBtnClick);

        triggerOb = pair.GetCtrl("triggerOb");
    }

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// index is the slot being filled; a preskillID above 0 turns on the trigger-rate line.
    /// </summary>
    public void SetData(Skill s, int index, Action<Skill> callback, bool showOwner = true, int preskillID = 0)
    {
        skill = s;

        OnSelected = callback;

        RankInfo rank = ConfigMgr.Instance.GetRankInfo(s.Info.rank);

        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, s.Info.name);
        // vitality / 100 is integer division, so 250 shows as 2.
        txtType.text = string.Format(LanguageMgr.Instance.GetText("DLGSELECTSKILL_ITEM_53", "{0}、{1}格真气"), SkillCategoryDefine.GetName(s.Info.category), s.Info.vitality / 100);
        icon.SetData_ID(s.GetSkillID(0), OnIconClick);

        // Owner markers appear only for an equipped skill when showOwner is set; in every other
        // case the wear button shows.
        if (s.Used && showOwner)
        {
            goReplace.SetActive(true);
            btnWear.gameObject.SetActive(false);
        }
        else
        {
            goReplace.SetActive(false);
            btnWear.gameObject.SetActive(true);
        }

        //设置触发率
        if (preskillID > 0)
        {
            triggerOb.gameObject.SetActive(true);
            // Slot index 2 uses a factor of 1; every other slot uses 0.8.
            float odd = index == 2 ? 1 : 0.8f;
            int prob = DraroTia.Battle.BattleCalc.CalcSkillProb(preskillID, skill.GetSkillID(0), odd);
            Text txt = triggerOb.transform.Find("Rate").GetComponent<Text>();
            // prob is in hundredths of a percent, so 4567 shows as 45.67%.
            txt.text = string.Format("{0:F2}%", (float)prob / 100f);
        }
        else
        {
            triggerOb.gameObject.SetActive(false);
        }
    }

    void OnBtnClick()
    {
        if (OnSelected != null)
        {
            OnSelected(skill);
        }
    }

    void OnIconClick(int id)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo dlg = go.GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            // The skill id is taken from the row's own skill at level 0.
            dlg.SetData_ID(skill.GetSkillID(0), 0);
        }
    }
}
