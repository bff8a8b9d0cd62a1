/*
 * Shows one row of the equipment picker: the item's rank-colored name, its subtype name and its
 * icon. It then shows either the hero wearing the item with a replace button, or a wear button if
 * no one wears it. Both buttons go to one handler that passes the row's item to the callback, and
 * clicking the icon opens the equipment info dialog for the item's token.
 */
using UnityEngine;
using Game.Config;
using System;
using UnityEngine.UI;

public class DlgSelectEquip_Item : MonoBehaviour
{
    StuffItemCtrl icon;
    Text txtName;
    Text txtType;
    GameObject goReplace;
    HeroItemCtrl hero;

    Button btnReplace;
    Button btnWear;

    DraroTia.Stuff equip;
    Action<DraroTia.Stuff> OnSelected;

    void Awake()
    {
        UICtrlPair comp = this.GetComponent<UICtrlPair>();
        txtName = comp.GetCtrlComponent<Text>("name");
        txtType = comp.GetCtrlComponent<Text>("type");
        icon = comp.GetCtrlComponent<StuffItemCtrl>("icon");
        goReplace = comp.GetCtrl("replace");
        hero = comp.GetCtrlComponent<HeroItemCtrl>("hero");

        btnReplace = comp.GetCtrlComponent<Button>("btnreplace");
        btnReplace.onClick.AddListener(OnBtnClick);

        btnWear = comp.GetCtrlComponent<Button>("btnwear");
        btnWear.onClick.AddListener(OnBtnClick);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(DraroTia.Stuff st, Action<DraroTia.Stuff> callback)
    {
        this.equip = st;
        this.OnSelected = callback;

        //名称描述
        RankInfo rkinfo = ConfigMgr.Instance.GetRankInfo(equip.stInfo.rank);
        // The rank's hex color from config goes into a rich-text color tag around the item name.
        txtName.text = String.Format("<color=#{0}>{1}</color>", rkinfo.color, equip.stInfo.name);
        txtType.text = EquipSubtypeDefine.GetName(equip.stInfo.sub_type);
        icon.SetData_Ins(equip.Token, OnIconClick);

        // A worn item shows its wearer through htoken and hides the wear button, so only the
        // replace control is offered.
        if (equip.Used)
        {
            this.goReplace.SetActive(true);
            hero.SetData_Ins(equip.htoken);
            btnWear.gameObject.SetActive(false);
        }
        else
        {
            this.goReplace.SetActive(false);
            btnWear.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Replace and wear share this handler; the callback cannot tell which button was pressed.
    /// </summary>
    void OnBtnClick()
    {
        if (OnSelected != null)
        {
            OnSelected.Invoke(equip);
        }
    }

    void OnIconClick(StuffItemCtrl ctrl)
    {
        DlgEquipInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle).GetComponent<DlgEquipInfo>();
        if (dlg != null)
        {
            dlg.SetData(ctrl.stuffToken);
        }
    }
}
