/*
 * Shows the player's owned skills sorted into eight tier containers, sums their score and hides
 * the tiers the player has not reached. Awake caches the controls, fills GradeList and
 * GradeTitleList from tfList's List1..List8 and Title1..Title8 children, and subscribes to "gfp"
 * changes on GrowProfile until OnDestroy. Nothing is built until SetData runs LoadGongfa. Each
 * created GongfaItem gets OnGongfaUpgrade as its callback, which reveals the next tier and
 * refreshes any item that is no longer active. A change in points updates the point text and every
 * item's red point.
 */
using System.Collections.Generic;
using Game.Config;
using DraroTia.Business;
using ProjectS.Game;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class GongfaListDlg : MonoBehaviour
{
    Text txtGFPoint;
    Transform tfList;
    GameObject goItem;
    Button btnInfo;
    Button btnBack;
    Button btnGift;
    Text txtScore;

    List<Transform> GradeList;
    List<Transform> GradeTitleList;

    /// <summary>
    /// Filled only by LoadGongfaItem and emptied in ClearContainers, so it matches the items
    /// currently under the containers.
    /// </summary>
    List<GongfaItem> GongfaItemList; // 页面上所有功法item

    void Awake()
    {
        GongfaItemList = new List<GongfaItem>();
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        txtGFPoint = ctrlPair.GetCtrlComponent<Text>("txtGFPoint");
        tfList = ctrlPair.GetCtrlComponent<Transform>("tfList");
        goItem = ctrlPair.GetCtrl("goItem");
        btnInfo = ctrlPair.GetCtrlComponent<Button>("btnInfo");
        btnBack = ctrlPair.GetCtrlComponent<Button>("btnBack");
        btnGift = ctrlPair.GetCtrlComponent<Button>("btnGift");
        txtScore = ctrlPair.GetCtrlComponent<Text>("txtScore");

        btnInfo.onClick.AddListener(OnBtnInfo);
        btnGift.onClick.AddListener(OnBtnGift);
        btnBack.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });

        GradeList = new List<Transform>();
        GradeTitleList = new List<Transform>();

        // GradeList[k] holds the container for tier k+1. GetGongfaContainer, Occurs and
        // OnGongfaUpgrade all depend on this zero-based offset.
        for (int i = 1; i <= 8; i++)
        {
            GradeList.Add(tfList.Find(string.Format("List{0}", i)));
            GradeTitleList.Add(tfList.Find(string.Format("Title{0}", i)));
        }

        // The listener is added in Awake and removed in OnDestroy rather than in
        // OnEnable/OnDisable, so the point text stays current while the dialog is hidden.
        PlayerMgr.Instance.Player.GrowProfile.AddListener("gfp", OngfpChanged);
    }

    private void OnEnable()
    {
        // This pairs with OnDisable, so the top bar shows only while the dialog is enabled,
        // including after the back button deactivates it.
        EventSystemManager.Instance.Execute("ShowMainTopBar", null);
    }

    private void OnDisable()
    {
        EventSystemManager.Instance.Execute("HideMainTopBar", null);
    }

    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("gfp", OngfpChanged);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData()
    {
        txtGFPoint.text = PlayerMgr.Instance.Player.GrowProfile.GongfaPoint.ToString();
        LoadGongfa();
        // A ScrollRect verticalNormalizedPosition of 0 is the bottom end, so each rebuild resets
        // the scroll there.
        tfList.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
    }

    void LoadGongfa()
    {
        ClearContainers();

        // Tier 1 is always shown. Each owned skill marks its own tier and an active one the next
        // too, e.g. an active tier-3 skill sets indices 2 and 3 and so shows tiers 3 and 4.
        int[] Occurs = { 1, 0, 0, 0, 0, 0, 0, 0 }; // 每个阶次是否存在，初始1层功法都存在，无以为继状态也算存在
        int score = 0; // 功法总分
        ConfigMgr cfgMgr = ConfigMgr.Instance;

        var gongfaList = PlayerMgr.Instance.Player.GrowProfile.GongfaList;

        int gfid = 0;
        GongfaInfo gfInfo;
        int gf_jindu = 0;
        // Keys are skill ids as strings and values are boxed int progress. int.Parse and the (int)
        // cast expect exactly those forms.
        foreach (KeyValuePair<string, object> gf in gongfaList)
        {
            gfid = int.Parse(gf.Key);
            gfInfo = cfgMgr.GetGongfaInfo(gfid);
            // Every owned skill gets one item in its tier container before the tier visibility is
            // worked out.
            LoadGongfaItem(gfid, GetGongfaContainer(gfInfo.grade));

            // 特别判断进度
            gf_jindu = (int)gf.Value;
            Occurs[gfInfo.grade - 1] = 1;
            if (bnCommonHelper.IsGongfaActive(gf_jindu))
            {
                // 存储下一阶的入口
                if (gfInfo.grade < Occurs.Length) Occurs[gfInfo.grade] = 1;
            }

            // The score sums every owned skill, active or not, using its tier and progress.
            score += ConfigHelper.GetGongfaScore(gfInfo.grade, gf_jindu);
        }

        txtScore.text = score.ToString();

        //更新列表标题
        for (int j = 0; j < GradeList.Count; j++)
        {
            if (j < Occurs.Length)
            {
                GradeList[j].gameObject.SetActive(Occurs[j] == 1);
                GradeTitleList[j].gameObject.SetActive(Occurs[j] == 1);
            }
        }
    }

    void LoadGongfaItem(int gfid, Transform tfContainer)
    {
        // When CreateItem returns null, no item is tracked and no callback is wired.
        var go = GameObjectUtil.CreateItem(goItem, tfContainer);
        if (go != null)
        {
            GongfaItem gongfaItem = go.GetComponent<GongfaItem>();
            GongfaItemList.Add(gongfaItem);

            gongfaItem.SetData(gfid, OnGongfaUpgrade);
        }
    }

    /// <summary>
    /// Only reveals and refreshes. Nothing is hidden, and the score is not recomputed until the
    /// next SetData. For example, upgrading a grade 3 skill shows GradeList[3], which is tier 4,
    /// and a grade 8 skill fails the bound check and reveals nothing.
    /// </summary>
    private void OnGongfaUpgrade(int gongfaid)
    {
        // 功法阶次可能跨阶
        GongfaInfo gongfaInfo = ConfigMgr.Instance.GetGongfaInfo(gongfaid);
        if (gongfaInfo != null)
        {
            if (gongfaInfo.grade < GradeList.Count)
            {
                // 激活下一阶
                GradeList[gongfaInfo.grade].gameObject.SetActive(true);
                GradeTitleList[gongfaInfo.grade].gameObject.SetActive(true);
            }
        }

        // 判断当前页面上是否有功法进入无以为继状态，如有则刷新一遍UI
        GongfaItem item;
        // Progress is read from GrowProfile rather than from the item, and only items whose skill
        // is now inactive are refreshed.
        for (int i = 0; i < GongfaItemList.Count; i++)
        {
            item = GongfaItemList[i];
            if (!bnCommonHelper.IsGongfaActive(PlayerMgr.Instance.Player.GrowProfile.GetGongfaProgress(item.gfID)))
            {
                item.RefreshState();
            }
        }
    }

    /// <summary>
    /// 刷新所有功法格子对应的红点
    /// </summary>
    void RefreshAllGongfaRedPoint()
    {
        // Called from OngfpChanged so every item re-evaluates its red point against the new point
        // total.
        for (int i = 0; i < GongfaItemList.Count; i++)
        {
            GongfaItemList[i].RefreshRedPoint();
        }
    }

    #region Help Func

    void ClearContainers()
    {
        // Clears all eight containers, not only the ones that were visible, before LoadGongfa
        // rebuilds them.
        for (int i = 0; i < GradeList.Count; i++)
        {
            GameObjectUtil.ClearChildren(GradeList[i]);
        }

        // Clearing the list here keeps later refreshes away from the destroyed items.
        GongfaItemList.Clear();
    }

    Transform GetGongfaContainer(int grade)
    {
        // Grade 1..8 maps to index grade-1, so grade 3 returns GradeList[2] (List3). Grades above
        // the count return null.
        if (grade <= GradeList.Count)
        {
            return GradeList[grade - 1];
        }

        return null;
    }

    #endregion

    private void OnBtnGift()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle, null);
        // SetData is called only when ShowDlg returns an object.
        if (go != null)
        {
            TaskDlg taskDlg = go.GetComponent<TaskDlg>();
            taskDlg.SetData();
        }
    }
    private void OnBtnInfo()
    {
        DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle, null).GetComponent<RuleDlg>().SetData(14);
    }
    private void OngfpChanged(object oldval, object newval)
    {
        // Only the new value is used. It must be a boxed int.
        txtGFPoint.text = ((int)newval).ToString();
        RefreshAllGongfaRedPoint();
    }
}
