using System;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One course in the plan screen: a pool entry, whose click picks the course, or one of the six
/// slots, whose click takes its pick out again. Cid 0 is an empty slot.
/// </summary>
public class PlanItemDlg : MonoBehaviour
{
    Text txtName;
    GameObject goSelected;
    GameObject goUsed;

    public int Cid;
    public Action<PlanItemDlg> OnItemSelected;

    public bool IsEmpty
    {
        get { return Cid == 0; }
    }

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("txtName");
        goSelected = pair.GetCtrl("goSelected");
        goUsed = pair.GetCtrl("goUsed");
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Slots never show the selection frame or the used mark; those belong to pool entries.
    /// </summary>
    public void SetData(int cid, bool slot)
    {
        Cid = cid;
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(cid);
        txtName.text = info == null ? string.Empty : info.name;
        if (slot)
        {
            goSelected.SetActive(false);
            goUsed.SetActive(false);
        }
    }

    public void SetSelected(int cid)
    {
        goSelected.SetActive(Cid == cid);
    }

    /// <summary>
    /// Marks a skill course whose skill a hero has equipped.
    /// </summary>
    public void SetUsed(int cid)
    {
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(cid);
        DraroTia.Skill sk = info.category == CourseCataDefine.Skill ? PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(info.para) : null;
        goUsed.SetActive(sk != null && sk.Used);
    }

    void OnClick()
    {
        if (OnItemSelected != null)
        {
            OnItemSelected(this);
        }
    }
}
