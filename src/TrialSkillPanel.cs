/*
 * Trial panel with up to three skill slots whose skill gids live only in the local skills array.
 * Each slot button opens the skill selection dialog. The dialog's callback stores the chosen gid,
 * redraws the slots and the combo rates between slots 1–2 and 2–3, and then fires onSkillChanged.
 * Each time the panel is enabled, all three slots are cleared while the slot count from the last
 * SetData call is kept.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Swift.Lib;

using Game.Config;

using DraroTia;

using DraroTia.Business;

using DraroTia.Battle;

public class TrialSkillPanel : MonoBehaviour
{
    /// <summary>
    /// Raised after the panel has been redrawn for a change made through the selection dialog or a
    /// swap.
    /// </summary>
    public Action onSkillChanged;

    Transform tss1;
    Transform tss2;
    Transform tss3;

    SkillItemCtrl s1;
    SkillItemCtrl s2;
    SkillItemCtrl s3;

    Image imgCombo12;
    Image imgCombo23;
    Text txtCombo12;
    Text txtCombo23;

    Transform tsRedpoint2;
    Transform tsRedpoint3;

    Vector3[] slotPos;

    bool canExchaged;

    /// <summary>
    /// A gid of 0 marks an empty slot, whose icon ShowInfo hides.
    /// </summary>
    int[] skills = new int[3];      //缓存技能数据--保存技能gid
    /// <summary>
    /// Visible slot count: below 2 hides slot 2, and below 3 hides slot 3.
    /// </summary>
    int gridNum = 3;                //技能栏数量
    /// <summary>
    /// Returns the live array rather than a copy, so callers see later changes, and writes through
    /// it alter the panel's data without a redraw.
    /// </summary>
    public int[] Skills
    {
        get { return skills; }
    }

    #region Unity相关
    void Awake()
    {
        var comp = GetComponent<UICtrlPair>();

        tss1 = comp.GetCtrlComponent<Transform>("s1");
        tss2 = comp.GetCtrlComponent<Transform>("s2");
        tss3 = comp.GetCtrlComponent<Transform>("s3");

        s1 = tss1.Find("s").GetComponent<SkillItemCtrl>();
        s2 = tss2.Find("s").GetComponent<SkillItemCtrl>();
        s3 = tss3.Find("s").GetComponent<SkillItemCtrl>();

        tsRedpoint2 = tss2.Find("btn/redpoint");
        tsRedpoint3 = tss3.Find("btn/redpoint");

        Button btn = tss1.Find("btn").GetComponent<Button>();
        // The lambda reads skills[0] at click time, so the dialog gets the slot's current gid; the
        // slot numbers passed on are 1-based.
        btn.onClick.AddListener(() =>
        {
            SelectSkill(skills[0], 1);
        });
        btn = tss2.Find("btn").GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            SelectSkill(skills[1], 2);
        });
        btn = tss3.Find("btn").GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            SelectSkill(skills[2], 3);
        });

        imgCombo12 = comp.GetCtrlComponent<Image>("imgcombo12");
        imgCombo23 = comp.GetCtrlComponent<Image>("imgcombo23");
        txtCombo12 = comp.GetCtrlComponent<Text>("txtcombo12");
        txtCombo23 = comp.GetCtrlComponent<Text>("txtcombo23");
    }

    void OnEnable()
    {
        // Every enable clears all skills but keeps the last slot count.
        SetData(gridNum);
    }
    #endregion

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="num">技能栏数量</param>
    public void SetData(int num = 3)
    {
        gridNum = num;

        // All three entries are reset even when num is smaller, so hidden slots keep no stale gid.
        for (int i = 0; i < skills.Length; ++i)
        {
            skills[i] = 0;
        }
        
        ShowInfo();
    }

    void ShowInfo()
    {
        // Level 0 is passed for every slot, and an empty gid hides the icon.
        SetSkillData(s1, skills[0], 0);
        SetSkillData(s2, skills[1], 0);
        SetSkillData(s3, skills[2], 0);

        // Rates are computed for adjacent pairs only, with factor 1 for slots 1–2 and 0.8 for
        // slots 2–3.
        int r = BattleCalc.CalcSkillProb_Gid(skills[0], skills[1], 1f);
        imgCombo12.sprite = IconMgr.GetProbability(r);
        // r is divided by 100 and shown with two decimals: r = 1234 reads 12.34%.
        txtCombo12.text = string.Format("{0:F2}%", r / 100.0f);

        r = BattleCalc.CalcSkillProb_Gid(skills[1], skills[2], 0.8f);
        imgCombo23.sprite = IconMgr.GetProbability(r);
        txtCombo23.text = string.Format("{0:F2}%", r / 100.0f);

        SetGridNum(gridNum);
    }

    void SetGridNum(int num)
    {
        // num 1 shows only slot 1; num 2 adds slot 2 and the 1–2 combo image; 3 or more shows
        // everything.
        imgCombo12.gameObject.SetActive(num > 1);
        imgCombo23.gameObject.SetActive(num > 2);

        tss2.gameObject.SetActive(num > 1);
        tss3.gameObject.SetActive(num > 2);
    }

    public void SetSkillData(SkillItemCtrl sc, int gid, int level)
    {
        // A gid of 0 or below hides the control and skips its setup.
        sc.gameObject.SetActive(gid > 0);
        if (gid > 0)
        {
            sc.SetData_Tmp(gid, level);
            sc.SetRaycastTarget(false);
        }
    }

#region 拖拽相关
    void InitDrag()
    {
        slotPos = new Vector3[3];
        slotPos[0] = tss1.localPosition;
        slotPos[1] = tss2.localPosition;
        slotPos[2] = tss3.localPosition;

        if (tss1.gameObject.GetComponent<DragCtrl>() == null)
        {
            tss1.gameObject.AddComponent<DragCtrl>();
        }
        if (tss1.gameObject.GetComponent<DropCtrl>() == null)
        {
            tss1.gameObject.AddComponent<DropCtrl>();
        }
        tss1.GetComponent<DragCtrl>().onEndDrag = SetPos;
        tss1.GetComponent<DropCtrl>().onBatHeroDrop = (target) =>
        {
            if (target != tss1.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss1.gameObject);
            }
        };

        if (tss2.gameObject.GetComponent<DragCtrl>() == null)
        {
            tss2.gameObject.AddComponent<DragCtrl>();
        }
        if (tss2.gameObject.GetComponent<DropCtrl>() == null)
        {
            tss2.gameObject.AddComponent<DropCtrl>();
        }
        tss2.GetComponent<DragCtrl>().onEndDrag = SetPos;
        tss2.GetComponent<DropCtrl>().onBatHeroDrop = (target) =>
        {
            if (target != tss2.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss2.gameObject);
            }
        };

        if (tss3.gameObject.GetComponent<DragCtrl>() == null)
        {
            tss3.gameObject.AddComponent<DragCtrl>();
        }
        if (tss3.gameObject.GetComponent<DropCtrl>() == null)
        {
            tss3.gameObject.AddComponent<DropCtrl>();
        }
        tss3.GetComponent<DragCtrl>().onEndDrag = SetPos;
        tss3.GetComponent<DropCtrl>().onBatHeroDrop = (target) =>
        {
            if (target != tss3.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss3.gameObject);
            }
        };
    }

    void SetPos()
    {
        tss1.localPosition = slotPos[0];
        tss2.localPosition = slotPos[1];
        tss3.localPosition = slotPos[2];
    }
#endregion

    void SelectSkill(int gid, int index)
    {
        DlgSelectSkill selectSkillDlg = DlgMgr.Instance.ShowDlg("Hero/DlgSelectSkill", DlgGroup.Middle).GetComponent<DlgSelectSkill>();
        if (selectSkillDlg != null)
        {
            //设置存在技能
            int existGid = 0;
            // The dialog receives the gid of the slot before this one as the existing skill, or 0
            // for slot 1.
            switch (index)
            {
                case 1:
                    existGid = 0;
                    break;
                case 2:
                    existGid = skills[0];
                    break;
                case 3:
                    existGid = skills[1];
                    break;
            }
            // A copy of skills is passed, so the dialog cannot change this panel's array directly;
            // only the callback writes into it.
            selectSkillDlg.SetData_Normal(index, existGid, gid, new List<int>(skills), (slot, token) =>
            {
                // The token is resolved through the player's skill manager; if no skill matches,
                // nothing changes and no event fires.
                var skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(token);
                if (skill != null)
                {
                    // slot is 1-based, like index.
                    skills[slot - 1] = skill.gid;
                    ShowInfo();

                    onSkillChanged?.Invoke();
                }
            });
        }
    }

    void Swap(GameObject go1, GameObject go2)
    {
        int slot1 = GetIndex(go1);
        int slot2 = GetIndex(go2);
        if (slot1 > 0 && slot2 > 0)
        {
            var skl = skills[slot1 - 1];
            skills[slot1 - 1] = skills[slot2 - 1];
            skills[slot2 - 1] = skl;
        }
        ShowInfo();

        onSkillChanged?.Invoke();
    }

    int GetIndex(GameObject go)
    {
        if (go == tss1.gameObject)
        {
            return 1;
        }
        else if (go == tss2.gameObject)
        {
            return 2;
        }
        else if (go == tss3.gameObject)
        {
            return 3;
        }

        return 0;
    }

    
}
