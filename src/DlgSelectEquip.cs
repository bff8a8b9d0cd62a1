/*
 * Lets the player pick an item for one equipment slot. SetData shows the item currently worn, or
 * an unarmed label when the token is null or empty. It then rebuilds the list from the player's
 * StuffMgr: equipment of the matching subtype only, minus the worn item, sorted by descending
 * force score. Each row is cloned from a hidden template and reports a pick through OnSelected,
 * which hides the dialog and passes the slot index and the chosen token to the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Business;
using System;
using System.Collections.Generic;

/// <summary>
/// 装备列表
/// </summary>
public class DlgSelectEquip : MonoBehaviour
{
    Text txtName;
    Text txtType;
    Text txtUnarm;
    Text txtScore;

    StuffItemCtrl icon;
    Button btnClose;

    GameObject goItem;
    Transform tfContainer;

    /// <summary>
    /// The slot index. SetData also passes it to LoadEquipList as the subtype filter, so the slot
    /// index has to equal the equipment subtype.
    /// </summary>
    int eindex;
    Action<int, string> OnSelectEvent;

    void Awake()
    {
        UICtrlPair comp = this.GetComponent<UICtrlPair>();
        txtName = comp.GetCtrlComponent<Text>("name");
        txtType = comp.GetCtrlComponent<Text>("type");
        txtUnarm = comp.GetCtrlComponent<Text>("unarm");

        icon = comp.GetCtrlComponent<StuffItemCtrl>("icon");

        btnClose = comp.GetCtrlComponent<Button>("btnclose");
        btnClose.onClick.AddListener(OnBtnClose);

        goItem = comp.GetCtrl("item");
        // The template row is kept hidden; GameObjectUtil.CreateItem clones it for each entry.
        goItem.SetActive(false);

        tfContainer = comp.GetCtrlComponent<Transform>("container");
        txtScore = comp.GetCtrlComponent<Text>("score");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// guid,位置，选择事件
    /// </summary>
    /// <param name="etoken"></param>
    /// <param name="equipindex"></param>
    /// <param name="selectedEvent"></param>
    public void SetData(string etoken, int equipindex, Action<int, string> selectedEvent)
    {
        this.eindex = equipindex;
        OnSelectEvent = selectedEvent;

        if (!string.IsNullOrEmpty(etoken))
        {
            // The token is expected to resolve, because st.stInfo is read below without a null
            // check.
            DraroTia.Stuff st = (DraroTia.Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(etoken);

            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);
            txtScore.gameObject.SetActive(false);

            ItemInfo einfo = st.stInfo;
            RankInfo rkinfo = ConfigMgr.Instance.GetRankInfo(einfo.rank);
            txtName.text = String.Format("<color=#{0}>{1}</color>", rkinfo.color, einfo.name);
            txtType.text = EquipSubtypeDefine.GetName(einfo.sub_type);
            txtScore.text = String.Format(LanguageMgr.Instance.GetText("DLGSELECTEQUIP_62", "战斗力：{0}"), bnCommonHelper.ForceScoreCalc_Equip(st.id));

            icon.SetData_Ins(etoken);
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            txtScore.gameObject.SetActive(false);
            txtUnarm.gameObject.SetActive(true);
        }

        // Passes the slot index as the subtype filter and the worn item's token as the one to
        // leave out.
        LoadEquipList(equipindex, etoken);
    }

    /// <summary>
    /// 装备列表
    /// </summary>
    /// <param name="subtype">类型</param>
    /// <param name="exceptoken">不显示装备</param>
    void LoadEquipList(int subtype, string exceptoken)
    {
        GameObjectUtil.ClearChildren(tfContainer);

        List<DraroTia.Stuff> list = new List<DraroTia.Stuff>();
        foreach (DraroTia.Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            // When exceptoken is null, no item matches it, so every equipment item of the subtype
            // is listed.
            if (!st.Token.Equals(exceptoken) && st.stInfo.type == ItemTypeDefine.Equip && st.stInfo.sub_type == subtype)
            {
                list.Add(st);
            }
        }

        //排序
        list.Sort(delegate(DraroTia.Stuff a, DraroTia.Stuff b) {
            // Comparing b to a sorts in descending order, so scores 120, 300 and 80 list as 300,
            // 120, 80. List.Sort is unstable, so items with equal scores may appear in any order.
            return bnCommonHelper.ForceScoreCalc_Equip(b.id).CompareTo(bnCommonHelper.ForceScoreCalc_Equip(a.id));
        });
        for (int i = 0; i < list.Count; i++)
        {
            AddListItem(list[i]);
        }

        // Sets the container's vertical position back to 0, so a rebuilt list starts at its origin
        // instead of the offset left by the previous list.
        Vector2 vct = tfContainer.localPosition;
        vct.y = 0;
        tfContainer.localPosition = vct;
    }

    /// <summary>
    /// 加载项
    /// </summary>
    /// <param name="st"></param>
    void AddListItem(DraroTia.Stuff st)
    {
        DlgSelectEquip_Item comp = GameObjectUtil.CreateItem(goItem, tfContainer).GetComponent<DlgSelectEquip_Item>();
        if (comp != null)
        {
            comp.SetData(st, OnSelected);
        }
    }

    //选择
    void OnSelected(DraroTia.Stuff st)
    {
        // The dialog hides before the callback runs, so the callback sees it already closed.
        this.gameObject.SetActive(false);
        if (OnSelectEvent != null)
        {
            OnSelectEvent.Invoke(eindex, st.Token);
        }
    }

    void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
