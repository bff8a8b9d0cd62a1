/*
 * Shows the active hero's skill chain and plays a banner when a skill fires. Init receives
 * per-hero skill lists and combo values keyed by hero index. SetData rebuilds the row of skill
 * items with an arrow between neighbours. DoSkill schedules the DoSkill act, spawns a copy of the
 * banner template and fills its text and icon from config. The tween and text fields first point
 * at the template, and InitComponents rebinds them to each new copy. RefreshTween and FadeOut
 * remove old copies 1.1 seconds after the latest skill.
 */
using Game.Config;
using Swift.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillActType
{
    public const int DoSkill = 1;
}

public class CSkillNode : CNode
{
    GameObject skillItemPrefab;
    GameObject skillArrowPrefab;
    GameObject goSkillEffect;

    /// <summary>
    /// Keyed by hero index; each list holds that hero's nonzero skill ids in slot order.
    /// </summary>
    Dictionary<int, List<int>> skillDic = new Dictionary<int, List<int>>();
    /// <summary>
    /// Keyed by hero index; entry k is the value shown on the arrow between skill k and skill k+1.
    /// </summary>
    Dictionary<int, List<int>> skillCombolDic = new Dictionary<int, List<int>>();

    Transform skillContent;
    Transform tfEffectContent;

    Text skillTxt;
    TweenAlpha skillImgTa;
    TweenAlpha heroImgTa;
    TweenAlpha skillTxtTa;
    TweenPosition skillTxtTp;
    CanvasGroup skillcg;
    int curOrder;
    bool isNpc;
    int camp;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        skillContent = pair.GetCtrlComponent<Transform>("SkillLst");
        tfEffectContent = pair.GetCtrlComponent<Transform>("tfContent");
        goSkillEffect = pair.GetCtrl("SkillEffect");
        skillImgTa = pair.GetCtrlComponent<TweenAlpha>("SkillEffect");
        skillTxt = pair.GetCtrlComponent<Text>("SkillTxt");
        skillTxtTa = pair.GetCtrlComponent<TweenAlpha>("SkillTxt");
        heroImgTa = pair.GetCtrlComponent<TweenAlpha>("Icon");
        skillTxtTp = pair.GetCtrlComponent<TweenPosition>("SkillTxt");

        skillItemPrefab = Resources.Load("Prefabs/Ctrl/SkillItem") as GameObject;
        skillArrowPrefab = Resources.Load("Prefabs/Ctrl/SkillArrow") as GameObject;
    }
    protected override void Start()
    {
        CAct act = null;
        // The act lasts as long as the template banner's fade. It is read here, before
        // InitComponents rebinds skillImgTa to a copy.
        act = new CAct(skillImgTa.duration + skillImgTa.delay);
        actDic.Add(SkillActType.DoSkill, act);
    }

    public override void Init(params object[] args)
    {
        // The caller's dictionaries are kept by reference, so Clear later empties those same
        // instances.
        skillDic = (Dictionary<int, List<int>>)args[0];
        skillCombolDic = (Dictionary<int, List<int>>)args[1];
        camp = (int)args[2];
    }
    public override void SetData(params object[] args)
    {
        curOrder = (int)args[0];  
        GameObjectUtil.ClearChildren(skillContent);
        List<int> skillLst = skillDic[curOrder];
        List<int> combolLst = skillCombolDic[curOrder];
        for (int i = 0; i < skillLst.Count; i++)
        {
            // Arrow k-1 goes before skill k. With skills [a,b,c] the row is a,
            // arrow(combolLst[0]), b, arrow(combolLst[1]), c.
            if (i > 0)
            {
                GameObject arrow = GameObjectUtil.CreateItem(skillArrowPrefab, skillContent);
                arrow.GetComponent<SkillArrowCtrl>().SetData(combolLst[i - 1]);
            }
            int skillId = skillLst[i];
            GameObject go = GameObjectUtil.CreateItem(skillItemPrefab, skillContent);
            // Camp 2 items are mirrored horizontally. Camp 1 resets the scale to 1, and any other
            // camp keeps the prefab's scale.
            if (camp == 2)
            {
                go.transform.localScale = new Vector3(-1, 1, 1);
            }else if(camp == 1)
            {
                go.transform.localScale = new Vector3(1, 1, 1);
            }
            // Clicking an item opens the skill info dialog for that item's id.
            go.GetComponent<SkillItemCtrl>().SetData_ID(skillId, (sid) =>
            {
                DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle, null).GetComponent<DlgSkillInfo>();
                if(dlg != null)
                {
                    dlg.SetData_ID(sid,0);
                }                
            });
        }
    }
    public override void Clear()
    {
        base.Clear();
        skillDic.Clear();
        skillCombolDic.Clear();
        GameObjectUtil.ClearChildren(skillContent);
        GameObjectUtil.ClearChildren(tfEffectContent);
    }
    public void DoSkill(Action onComplete,params object[] args)
    {
        DoAct(SkillActType.DoSkill, onComplete);
        int skillId = (int)args[0];
        // Position of the skill in the active chain. It is -1 if the skill is absent, and -1
        // matches none of the branches below.
        int index = skillDic[curOrder].IndexOf(skillId);
        // The first skill of a chain clears banners left over from the previous chain.
        if (index == 0)
        {
            GameObjectUtil.ClearChildren(tfEffectContent);
        }
        // This runs before the new copy exists, so only existing copies get flattened curves. The
        // restarted 1.1 s FadeOut still removes the new copy too, since it is a child by then.
        RefreshTween();
        GameObject goEffect = GameObjectUtil.CreateItem(goSkillEffect, tfEffectContent);
        InitComponents(goEffect);
        // The second and third skills get a combo prefix in yellow or red. The skill name is
        // appended below, and the rank colour then replaces this colour.
        if (index == 1)
        {
            skillTxt.text = LanguageMgr.Instance.GetText("CSKILLNODE_124", "『二连击』");
            skillTxt.color = Color.yellow;
        }else if (index == 2)
        {
            skillTxt.text = LanguageMgr.Instance.GetText("CSKILLNODE_129", "『三连击』");
            skillTxt.color = Color.red;
        }
        SkillInfo skillInfo = ConfigMgr.Instance.GetSkillInfo(skillId);
        if (skillInfo != null)
        {
            RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(skillInfo.rank);
            if (rInfo != null)
            {
                // The name is appended only when rank info exists. The rank colour is a hex string
                // without '#', and it overrides the combo colour.
                skillTxt.text += string.Format("{0}", skillInfo.name);
                ChangeColor(skillTxt, rInfo.color);
            }
        }
        
        if (skillInfo != null)
        {
            heroImgTa.GetComponent<Image>().sprite = IconMgr.GetSkill(skillInfo.icon.ToString());
        }
        // These fields now point at the new copy, so only its tweens replay.
        skillImgTa.RePlay(true);
        heroImgTa.RePlay(true);
        skillTxtTa.RePlay(true);
        skillTxtTp.RePlay(true);
    }
    /// <summary>
    /// Rebinds the banner fields to the fresh copy and blanks its text, so DoSkill's prefix and
    /// name start from empty.
    /// </summary>
    void InitComponents(GameObject goEffect)
    {
        skillTxt = goEffect.transform.Find("SkillTxt").GetComponent<Text>();
        skillImgTa = goEffect.GetComponent<TweenAlpha>();
        skillTxtTa = skillTxt.GetComponent<TweenAlpha>();
        skillTxtTp = skillTxt.GetComponent<TweenPosition>();
        heroImgTa = goEffect.transform.Find("Icon").GetComponent<TweenAlpha>();       
        skillTxt.text = "";
    }
    void ChangeColor(Graphic obj, string strCol)
    {
        Color col;
        col = new Color();
        ColorUtility.TryParseHtmlString("#" + strCol, out col);
        obj.color = col;
    }
    void RefreshTween()
    {
        // Stops the previous FadeOut so only the latest timer clears banners. This also stops any
        // other coroutine started on this node.
        StopAllCoroutines();
        var tweens = tfEffectContent.GetComponentsInChildren<TweenAlpha>();
        foreach (var item in tweens)
        {
            // A constant curve of 1 pins each existing tween at the value for factor 1 for its
            // whole run.
            item.animationCurve = AnimationCurve.Constant(0, 1, 1);
        }
        StartCoroutine(FadeOut());
    }
    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(1.1f);
        GameObjectUtil.ClearChildren(tfEffectContent);
    }
}
