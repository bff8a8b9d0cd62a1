/*
 * Draws a skill icon from one of three sources and reports clicks with the matching key.
 * SetData_ID reads config by skill id, SetData_Tmp reads a skill group by template id, and
 * SetData_Ins looks up a skill the player owns by token. Each setter records its mode in CurMode
 * and throws if nothing is found. The frame button then invokes only the callback that belongs to
 * the current mode, passing sid, gid or token.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;

public class SkillItemCtrl : MonoBehaviour
{
    private Image imgHead;
    private Button btnFrame;						//边框，同时用作按钮
    private Text txtLevel;                      //等级
    private Text txtCost;
    private GameObject goRedpoint;              // 红点
    private Image imgCata;

    private int sid; 
    private int gid;
    private string token;

    public string skillToken { get { return token; } }

    public int skillGid { get { return gid; } }

    //事件回调
    public Action<int> OnClickEvent_ID;
    public Action<int> OnClickEvent_Tmp;
    public Action<string> OnClickEvent_Ins;

    private void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();

        imgHead = ctrls.GetCtrlComponent<Image>("head");
        btnFrame = ctrls.GetCtrlComponent<Button>("frame");
        txtLevel = ctrls.GetCtrlComponent<Text>("level");

        btnFrame.onClick.AddListener(OnBtnFrameClick);

        goRedpoint = ctrls.GetCtrl("redpoint");

        imgCata = ctrls.GetCtrlComponent<Image>("cata");

        txtCost = ctrls.GetCtrlComponent<Text>("cost");
    }

    /// <summary>
    /// The grade from config is shown as the level; unlike the other setters, this one does not
    /// change the level text's active state.
    /// </summary>
    public void SetData_ID(int skillid, Action<int> clickevent = null)
    {
        CurMode = Mode_ID;

        sid = skillid;
        OnClickEvent_ID = clickevent;

        SkillInfo info = ConfigMgr.Instance.GetSkillInfo(sid);
        if (info == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_57", "找不到技能配置信息{0}"), sid));
        }
        imgHead.sprite = IconMgr.GetSkill(info.icon.ToString());
        btnFrame.image.sprite = IconMgr.GetHeroFrame(info.rank.ToString());
        txtLevel.text = string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_54", "{0}级"), info.grade);

        // The category and cost controls exist only in some prefabs, so each is filled only when
        // Awake found it.
        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(info.category.ToString());
        }

        if(txtCost != null)
        {
            // Integer division drops the remainder: vitality 250 shows "2", and anything under 100
            // shows "0".
            txtCost.text = string.Format("{0}", info.vitality / 100);
        }
    }

    public void SetData_Tmp(int tmp_id, int level, Action<int> clickevent = null)
    {
        CurMode = Mode_Tmp;

        gid = tmp_id;
        OnClickEvent_Tmp = clickevent;

        // Template ids are resolved through ConfigHelper as a skill group, not looked up as a
        // direct skill id.
        SkillInfo info = ConfigHelper.GetSkillGroupInfo(gid);
        if (info == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_72", "找不到技能配置信息{0}"), gid));
        }
        imgHead.sprite = IconMgr.GetSkill(info.icon.ToString());
        btnFrame.image.sprite = IconMgr.GetHeroFrame(info.rank.ToString());
        // A level of 0 or less hides the level text instead of showing it.
        txtLevel.gameObject.SetActive(level > 0);
        if (level > 0)
        {
            txtLevel.text = string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_54", "{0}级"), level);
        }

        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(info.category.ToString());
        }

        if (txtCost != null)
        {
            txtCost.text = string.Format("{0}", info.vitality / 100);
        }
    }

    public void SetData_Ins(string ins_token, int level, Action<string> clickevent = null)
    {
        CurMode = Mode_Ins;
        token = ins_token;
        OnClickEvent_Ins = clickevent;

        // The token must name a skill in the player's SkillMgr; the shown level comes from the
        // caller, not from the skill.
        Skill skill = PlayerMgr.Instance.Player.SkillMgr.Query(token) as Skill;
        if (skill == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_89", "找不到该技能{0}"), token));
        }
        SkillInfo info = skill.Info;
        imgHead.sprite = IconMgr.GetSkill(info.icon.ToString());
        btnFrame.image.sprite = IconMgr.GetHeroFrame(info.rank.ToString());
        txtLevel.gameObject.SetActive(level > 0);
        if (level > 0)
        {
            txtLevel.text = string.Format(LanguageMgr.Instance.GetText("SKILLITEMCTRL_54", "{0}级"), level);
        }

        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(info.category.ToString());
        }
        if (txtCost != null)
        {
            txtCost.text = string.Format("{0}", info.vitality / 100);
        }
    }

    public void SetRaycastTarget(bool enable)
    {
        btnFrame.image.raycastTarget = enable;
    }

    public void SetRedPoint(bool active)
    {
        if(goRedpoint == null)
        {
            return;
        }
        goRedpoint.SetActive(active);
    }

    /// <summary>
    /// Mode codes for CurMode; Mode_ID is the default until a setter runs.
    /// </summary>
    const int Mode_ID = 1;
    const int Mode_Tmp = 2;
    const int Mode_Ins = 3;
    int CurMode = Mode_ID;

    private void OnBtnFrameClick()
    {
        // Callbacks from an earlier mode stay assigned but are skipped, because only the current
        // mode's callback runs; a null callback makes the click do nothing.
        switch(CurMode)
        {
            case Mode_ID:
                OnClickEvent_ID?.Invoke(sid);
                break;
            case Mode_Tmp:
                OnClickEvent_Tmp?.Invoke(gid);
                break;
            case Mode_Ins:
                OnClickEvent_Ins?.Invoke(token);
                break;
        }
    }
}
