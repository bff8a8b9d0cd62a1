/*
 * Lists the player's skills whose priv flag is false, ordered by ascending category and then
 * descending rank, and rebuilds the list on every SetData. Clicking a row opens the skill info
 * dialog. A skill not yet checked shows a red point until its first click, which sets IsCheck and
 * clears that row's mark through lstItems.
 */
using DraroTia.Business;
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillListDlg : MonoBehaviour
{
    Transform tfContainer;
    Button btnBack;

    private List<SkillItemCtrl> lstItems;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();

        this.tfContainer = uiCtrlPair.GetCtrlComponent<Transform>("tfContainer");
        btnBack = uiCtrlPair.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);

        lstItems = new List<SkillItemCtrl>();
    }

    void Start()
    {

    }


    void Update()
    {

    }

    public void SetData()
    {
        LoadStuffList();
    }

    private void LoadStuffList()
    {
        // Clears both the tracked rows and the container's children, so HideRedPoint never scans
        // rows from an earlier build.
        lstItems.Clear();
        GameObjectUtil.ClearChildren(tfContainer);

        List<DraroTia.Skill> lstSS = new List<DraroTia.Skill>();
        foreach (DraroTia.Skill st in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (st.priv == false)
            {
                lstSS.Add(st);
            }
        }
        lstSS.Sort(Sort);

        for (int i = 0; i < lstSS.Count; i++)
        {
            AddItem(lstSS[i]);
        }
    }

    /// <summary>
    /// Categories ascend; within one category b is compared to a, so rank descends, e.g. ranks 5, 2
    /// and 8 sort as 8, 5, 2.
    /// </summary>
    int Sort(DraroTia.Skill a, DraroTia.Skill b)
    {
        int result = a.Info.category.CompareTo(b.Info.category);
        if (result == 0)
        {
            result = b.Info.rank.CompareTo(a.Info.rank);
        }
        return result;
    }
    private void AddItem(DraroTia.Skill st)
    {
        SkillItemCtrl skillItem = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", this.tfContainer).GetComponent<SkillItemCtrl>();
        // A loaded object without SkillItemCtrl is neither bound nor tracked.
        if (skillItem != null)
        {
            skillItem.SetData_Ins(st.Token, 0, new Action<string>(OnItemClick));
            lstItems.Add(skillItem);
            if (st.IsCheck == false)
            {
                skillItem.SetRedPoint(true);
            }
        }
    }

    void OnItemClick(string token)
    {
        DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle).GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            DraroTia.Skill sk = (DraroTia.Skill)PlayerMgr.Instance.Player.SkillMgr.Query(token);
            if (sk == null) return;
            if (sk.IsCheck == false)
            {
                sk.IsCheck = true;
                HideRedPoint(token);
            }
            dlg.SetData_ID(sk.GetSkillID(0), 0, false);
        }
    }
    void HideRedPoint(string token)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            // Every row with a matching token is cleared, not just the first one.
            if (lstItems[i].skillToken == token)
            {
                lstItems[i].SetRedPoint(false);
            }
        }
    }

    void OnBtnBack()
    {
        gameObject.SetActive(false);
    }
}
