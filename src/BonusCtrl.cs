/*
 * Displays one reward entry by routing it to one of its child views, and shows a detail popup on
 * click. SetData(Dbase) reads type, num, para and token and passes them to the typed SetData. That
 * overload stores them, hides every child view and activates one: type 21 goes to the hero view,
 * 22 to the item view, and anything else to the coin view. OnClick reads the stored fields, so a
 * click reflects the latest accepted SetData, and SetAutoShowInfo can turn the popup off.
 */
using Game.Config;
using DraroTia.Business;
using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// 点击显示二级界面
/// </summary>
public class BonusCtrl : MonoBehaviour
{
    /// <summary>
    /// When false, OnClick returns at once; SetAutoShowInfo is the only setter.
    /// </summary>
    private bool ShowInfoOnClick = true;
    //==============================================================
    BonusCoinCtrl coin;
    BonusHeroCtrl hero;
    BonusItemCtrl item;
    BonusEquipCtrl equip;
    int btype;
    int bnum;
    int bpara;
    string btoken;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        coin = uiCtrlPair.GetCtrlComponent<BonusCoinCtrl>("Coin");
        hero = uiCtrlPair.GetCtrlComponent<BonusHeroCtrl>("Hero");
        item = uiCtrlPair.GetCtrlComponent<BonusItemCtrl>("Item");
        equip = uiCtrlPair.GetCtrlComponent<BonusEquipCtrl>("Equip");

        // The listener is added once and reads the fields at click time, so reusing the control
        // with new data needs no re-registration.
        EventTriggerListener.Get(gameObject).onPointerClick.AddListener(OnClick);
    }

    public void SetData(Dbase db)
    {
        btype = db.QueryInt("type");
        bnum = db.QueryInt("num");
        bpara = db.QueryInt("para");
        btoken = db.QueryString("token");

        SetData(btype, bnum, bpara, btoken);
    }

    public void SetData(int type, int num, int para, string token = "", HeroItemState state = HeroItemState.Normal)
    {
        //离线收益不显示
        if (bnCommonHelper.IsAFKBonus(type))
        {
            gameObject.SetActive(false);
            return;
        }

        btype = type;
        bnum = num;
        bpara = para;
        btoken = token;

        // HideAll runs before the switch so exactly one child view is left active, even when the
        // control is reused.
        HideAll();
        switch (type)
        {
            case 21:
                hero.gameObject.SetActive(true);
                hero.SetData(para, num, token, state);
                break;
            case 22:
                item.gameObject.SetActive(true);
                item.SetData(para, num);
                break;
            default:
                coin.gameObject.SetActive(true);
                coin.SetData(type, num);
                break;
        }
    }

    /// <summary>
    /// 用于需要保存下来重复使用的道具时，避免点击
    /// 例如点击获取合成道具时
    /// </summary>
    public void SetAutoShowInfo(bool val)
    {
        ShowInfoOnClick = val;
    }

    private void OnClick(PointerEventData data)
    {
        if (!ShowInfoOnClick) return;

        int type;
        switch (btype)
        {
            case 21:
                // Hero rewards open nothing on click.
                return;

            case 22:
                //显示详情
                int itemID = bpara;
                ItemInfo item = ConfigMgr.Instance.GetItemInfo(itemID);
                if (null == item) return;

                // Items whose config type is 100 open the equipment info dialog; other items open
                // the general item dialog, and both receive the item id.
                if (item.type == 100)
                {
                    DlgEquipInfo ctrl = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle)
                        .GetComponent<DlgEquipInfo>();
                    if (null != ctrl)
                        ctrl.SetData_Tmp(itemID);
                }
                else
                {
                    DlgItemInfo ctrl = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle)
                        .GetComponent<DlgItemInfo>();
                    if (null != ctrl)
                        ctrl.SetData_Info(itemID);
                }
                break;

            default:

                type = btype;
                // Every other type looks up its loot-type config. Without one nothing is shown;
                // otherwise a tip dialog anchored to this control shows its name and a localized
                // description.
                LootTypeInfo lInfo = ConfigMgr.Instance.GetLootTypeInfo(type);
                if (null == lInfo) return;

                GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
                if (null != go)
                {
                    TipDlg ctrl = go.GetComponent<TipDlg>();
                    ctrl.SetData(lInfo.name, LanguageMgr.Instance.GetText("BONUSCTRL_114", "描述：") + lInfo.desc, this.transform);
                }
                break;
        }
    }

    private void HideAll()
    {
        coin.gameObject.SetActive(false);
        item.gameObject.SetActive(false);
        hero.gameObject.SetActive(false);
        equip.gameObject.SetActive(false);
    }
}
