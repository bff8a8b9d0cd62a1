/*
 * Detail popup for a skill group at one level. SetData, SetData_ID or SetDataUnlearned store the
 * group id, level, slot index and flags, then ShowInfo looks up the config and fills each label,
 * stat line, tag icon and the practice reward text. The preview toggle flips isPreview and redraws
 * through ShowInfo, either at the group's highest level or back at the stored level; OnEnable
 * clears it whenever the popup is shown. Action buttons invoke the public event fields a caller
 * assigns and then hide the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DraroTia.Business;
using Game.Config;
using System;
using System.Collections.Generic;
using Swift.Lib;

public class DlgSkillInfo : MonoBehaviour
{
    Text txtName;
    Text txtRank;
    SkillItemCtrl skillCtrl;
    Text txtCost;
    Text txtLevel;
    Text txtType;
    Text txtAttack;
    Text txtAgi;
    Text txtStr;
    Text txtMag;
    Text txtDesc;
    Text txtGuide;

    Button btnTakeOff;
    Button btnReplace;
    Button btnClose;
    Button btnPractice;

    Button btnLearn;//稀有武功解锁按钮
    Button btnItem;//稀有武功解锁材料
    Text txtMaterialNum;
    Image imgMaterial;
    Image imgFrame;

    GameObject learnedPanel;
    GameObject unlearnedPanel;

    GameObject goPreview;
    GameObject goSign;
    /// <summary>
    /// Unlock material of the group; set by SetDataUnlearned and read by OnBtnItem.
    /// </summary>
    int itemid;

    List<Image> tagImgList;

    /// <summary>
    /// Stored state that SetPreview redraws from; level keeps the value passed to SetData even
    /// while a preview shows another level.
    /// </summary>
    int gid;
    int level;
    bool hasFunc;
    bool unlocked = false;
    /// <summary>
    /// Slot index handed back through OnTakeOffEvent and OnReplaceEvent.
    /// </summary>
    int sindex;

    bool isPreview;

    /// <summary>
    /// Callbacks set by the opener; each button checks for null before calling its event.
    /// </summary>
    public Action<int> OnTakeOffEvent;
    public Action<int, int> OnReplaceEvent;
    public Action<int> OnLearnEvent;
    public Action<int> OnItemEvent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        txtRank = pair.GetCtrlComponent<Text>("rank");

        skillCtrl = pair.GetCtrlComponent<SkillItemCtrl>("icon");

        txtCost = pair.GetCtrlComponent<Text>("cost");
        txtLevel = pair.GetCtrlComponent<Text>("level");
        txtType = pair.GetCtrlComponent<Text>("type");
        txtAttack = pair.GetCtrlComponent<Text>("pattack");
        txtAgi = pair.GetCtrlComponent<Text>("pagi");
        txtStr = pair.GetCtrlComponent<Text>("pstr");
        txtMag = pair.GetCtrlComponent<Text>("pmag");
        txtDesc = pair.GetCtrlComponent<Text>("desc");
        txtGuide = pair.GetCtrlComponent<Text>("guide");

        //tagImgList
        Transform tfTags = pair.GetCtrlComponent<Transform>("taglist");
        tagImgList = new List<Image>();
        for (int i = 0; i < tfTags.childCount; i++)
        {
            tagImgList.Add(tfTags.GetChild(i).GetComponent<Image>());
        }

        btnTakeOff = pair.GetCtrlComponent<Button>("btntakeoff");
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        btnClose = pair.GetCtrlComponent<Button>("btnclose");

        btnLearn = pair.GetCtrlComponent<Button>("btnlearn");

        btnItem = pair.GetCtrlComponent<Button>("btnitem");
        btnPractice = pair.GetCtrlComponent<Button>("btnPractice");
        txtMaterialNum = pair.GetCtrlComponent<Text>("materialnum");
        imgMaterial = pair.GetCtrlComponent<Image>("materialimage");
        imgFrame = pair.GetCtrlComponent<Image>("materialframe");

        learnedPanel = pair.GetCtrl("learnedpanel");
        unlearnedPanel = pair.GetCtrl("unlearnedpanel");
        goPreview = pair.GetCtrl("goPreview");
        goSign = pair.GetCtrl("goSign");


        btnLearn.onClick.AddListener(OnBtnLearn);
        btnTakeOff.onClick.AddListener(OnBtnTakeOff);
        btnReplace.onClick.AddListener(OnBtnReplace);
        btnClose.onClick.AddListener(OnBtnClose);
        btnPractice.onClick.AddListener(()=> {
            JumpMgr.Instance.JumpTo("0&3&307", true);
        });

        EventTriggerListener.Get(goPreview).onPointerClick.AddListener(OnBtnPreview);
        // A click on the background hides the popup, the same as the close button.
        EventTriggerListener.Get(pair.GetCtrl("bg")).onPointerClick.AddListener(_ => gameObject.SetActive(false));
        RedPointMgr.Instance.Register("DlgSkillInfo", this.transform);
    }

    /// <summary>
    /// Each time the popup is shown, preview mode resets, so the stored level is displayed.
    /// </summary>
    private void OnEnable()
    {
        isPreview = false;
        goSign.SetActive(isPreview);
    }

    /// <summary>
    /// Shows the learned panel. hasFunc decides whether take-off and replace appear, and unlocked
    /// decides whether the name carries the locked suffix.
    /// </summary>
    public void SetData(int skillgid, int index, int level = 1, bool hasFunc = false, bool unlocked = true)
    {
        learnedPanel.SetActive(true);
        unlearnedPanel.SetActive(false);
        
        sindex = index;
        gid = skillgid;
        this.level = level;
        this.hasFunc = hasFunc;
        this.unlocked = unlocked;
        ShowInfo(gid, level, unlocked);
    }

    /// <summary>
    /// Resolves a skill id to its group, and uses its grade as the level; unlocked keeps its
    /// default of true.
    /// </summary>
    public void SetData_ID(int skillid, int index = 0, bool hasFunc = false)
    {
        SkillInfo sinfo = ConfigMgr.Instance.GetSkillInfo(skillid);
        this.SetData(sinfo.group, index, sinfo.grade, hasFunc);
    }

    public void SetDataUnlearned(int skillgid, int index, int level = 1, bool hasFunc = false)
    {
        // hasFunc is passed as false, so take-off and replace stay hidden for an unlearned skill.
        this.SetData(skillgid, index, level, false);
        learnedPanel.SetActive(false);
        unlearnedPanel.SetActive(true);
        // The listener is removed before it is added, so each click calls OnBtnItem once.
        btnItem.onClick.RemoveListener(OnBtnItem);
        btnItem.onClick.AddListener(OnBtnItem);

        itemid = ConfigHelper.GetSkillTreeInfo(skillgid).item_id;
        ItemInfo sInfo = ConfigMgr.Instance.GetItemInfo(itemid);
        imgMaterial.sprite = IconMgr.GetItem(sInfo.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(sInfo.rank.ToString());
        // Example: owning 3 of the 5 required items shows 3 in red, as 3 / 5.
        int num = bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, ConfigHelper.GetSkillTreeInfo(skillgid).item_id);
        int needed = ConfigHelper.GetSkillTreeInfo(skillgid).item_num;
        if (num < needed)
        {
            txtMaterialNum.text = string.Format("<color=red>{0}</color> / {1}", num, needed);
        }
        else
        {
            txtMaterialNum.text = string.Format("{0} / {1}", num, needed);
        }
    }

    /// <summary>
    /// Redraws every field for group gid at the given level. If the skill or its rank config is
    /// missing, it returns early and the previous content stays on screen.
    /// </summary>
    private void ShowInfo(int gid, int level, bool unlock = true)
    {
        int sid = ConfigHelper.GetSkillID(gid, level);
        SkillInfo sInfo = ConfigMgr.Instance.GetSkillInfo(sid);
        if (sInfo == null)
        {
            return;
        }
        RankInfo rank = ConfigMgr.Instance.GetRankInfo(sInfo.rank);
        if (rank == null)
        {
            return;
        }

        // Compares the group's highest level with the stored level, not the displayed one, so the
        // preview toggle stays visible while the highest level is shown and the user can switch
        // back.
        goPreview.SetActive(sid < 10000 && ConfigHelper.GetHighestLvlInSkillGroup(gid) != this.level);

        if (unlock)
        {
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, sInfo.name);
        }
        else
        {
            txtName.text = string.Format(LanguageMgr.Instance.GetText("DLGSKILLINFO_173", "<color=#{0}>{1}</color><color=white>(未解锁)</color>"), rank.color, sInfo.name);
        }
        txtRank.text = string.Format("<color=#{0}>{1}</color>", rank.color, rank.name);
        skillCtrl.SetData_ID(sid);

        // vitality is in hundredths; Math.Round uses banker's rounding, so 250 shows as 2 and 350
        // shows as 4.
        txtCost.text = string.Format(LanguageMgr.Instance.GetText("DLGSKILLINFO_114", "施放真气：{0}格"), (int)Math.Round((double)(sInfo.vitality / 100f)));

        int maxLevel = ConfigHelper.GetSkillMaxLevel(sid);
        txtLevel.text = string.Format(LanguageMgr.Instance.GetText("DLGSKILLINFO_116", "武功等级：{0} / {1}"), level, maxLevel);
        txtType.text = string.Format(LanguageMgr.Instance.GetText("DLGSKILLINFO_119", "武功类型：{0}"), SkillCategoryDefine.GetName(sInfo.category));
        SetProp(txtAttack, sInfo.attack_ratio, LanguageMgr.Instance.GetText("DLGSKILLINFO_120", "攻击加成：{0:F2}%"));
        SetProp(txtAgi, sInfo.agi_ratio, LanguageMgr.Instance.GetText("DLGSKILLINFO_121", "兵器加成：{0:F2}%"));
        SetProp(txtStr, sInfo.str_ratio, LanguageMgr.Instance.GetText("DLGSKILLINFO_122", "外功加成：{0:F2}%"));
        SetProp(txtMag, sInfo.magi_ratio, LanguageMgr.Instance.GetText("DLGSKILLINFO_123", "内功加成：{0:F2}%"));
        // Must follow the four SetProp calls, because it reads their visibility.
        SetEmptyProp();
        // Turns literal backslash-n sequences from the config into line breaks.
        txtDesc.text = sInfo.desc.Replace("\\n", "\n");

        txtGuide.text = sInfo.guide;
        btnTakeOff.gameObject.SetActive(hasFunc);
        btnReplace.gameObject.SetActive(hasFunc);

        SetSkillTag(sInfo.label);

        #region 练功
        CourseInfo courseInfo = ConfigHelper.GetCourseByParam(gid);
        if (courseInfo != null)
        {
            // The reward text is appended after desc is set, so it ends up below the description.
            int rewardParam = ConfigHelper.GetCourseReward(courseInfo.id, level);
            if (rewardParam > 0)
            {
                txtDesc.text += string.Format(LanguageMgr.Instance.GetText("DLGSKILLINFO_136", "\n\n<color=#cefbde>练功收益：{0}</color>"), bnRewardHelper.GetRewardDesc(rewardParam, "  "));
            }
        }
        #endregion

        #region 红点
        // The red-point check runs only when the replace button is visible, which means hasFunc
        // was set.
        if (btnReplace.gameObject.activeSelf)
        {
            Dbase data = new Dbase();
            data.Add("sid", sid);
            RedPointMgr.Instance.Perform(10501, data);
        }
        #endregion
    }

    /// <summary>
    /// 预览当前技能
    /// </summary>
    void SetPreview()
    {
        goSign.SetActive(isPreview);
        int targetLvl = ConfigHelper.GetHighestLvlInSkillGroup(gid);
        if (isPreview)
        {
            ShowInfo(gid, targetLvl, unlocked);
        }
        else
        {
            ShowInfo(gid, level, unlocked);
        }
    }

    /// <summary>
    /// ratio is in tenths of a percent, so 125 becomes 12.50% with the F2 formats; a ratio of 0 or
    /// less hides the line.
    /// </summary>
    void SetProp(Text txt, int ratio, string str)
    {
        if (ratio > 0)
        {
            txt.text = string.Format(str, (float)ratio / 10);
            txt.gameObject.SetActive(true);
        }
        else
        {
            txt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When no stat line is visible, the attack line is reused to show the no-bonus text, so the
    /// block is never blank.
    /// </summary>
    void SetEmptyProp()
    {
        if (txtAttack.gameObject.activeSelf || txtAgi.gameObject.activeSelf || txtStr.gameObject.activeSelf || txtMag.gameObject.activeSelf)
        {
            return;
        }
        else
        {
            txtAttack.text = LanguageMgr.Instance.GetText("DLGSKILLINFO_249", "无");
            txtAttack.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Splits the label on '#' and fills tag slots in order; a slot whose value is 0 or missing is
    /// hidden, and so are slots beyond the tag count. Any exception is swallowed, leaving the slots
    /// already set as they are.
    /// </summary>
    void SetSkillTag(string StrTag)
    {
        try
        {
            List<int> tags = ConfigHelper.SplitToIntList(StrTag, '#');
            for (int i = 0; i < tagImgList.Count; i++)
            {
                if (i < tags.Count && tags[i]>0)
                {
                    tagImgList[i].gameObject.SetActive(true);
                    tagImgList[i].sprite = IconMgr.GetSkillTag(tags[i].ToString());
                }
                else
                {
                    tagImgList[i].gameObject.SetActive(false);
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Reports the slot index and then hides the popup; it hides even when no listener is set.
    /// </summary>
    void OnBtnTakeOff()
    {
        if (OnTakeOffEvent != null)
        {
            OnTakeOffEvent(sindex);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the shown group id and the slot index.
    /// </summary>
    void OnBtnReplace()
    {
        if (OnReplaceEvent != null)
        {
            OnReplaceEvent(gid, sindex);
        }

        gameObject.SetActive(false);
    }

    void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    void OnBtnLearn()
    {
        if (OnLearnEvent != null)
            OnLearnEvent(gid);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens item details for the unlock material stored by SetDataUnlearned.
    /// </summary>
    void OnBtnItem()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        if (go != null)
        {
            DlgItemInfo script = go.GetComponent<DlgItemInfo>();
            script.SetData_Info(itemid);
        }
    }
    
    /// <summary>
    /// Each click alternates the display between the group's highest level and the stored level.
    /// </summary>
    void OnBtnPreview(UnityEngine.EventSystems.PointerEventData d)
    {
        isPreview = !isPreview;
        SetPreview();
    }
}
