/*
 * Displays one shop entry and buys it through the server. Awake collects the child controls,
 * creates a single BonusItem under BonusPoint and wires the button. SetData must run before any
 * click, because Refresh, RefreshPrice and OnItemClick all read the stored ShopData. A click opens
 * an equipment or item info dialog or a confirm box, and each confirm path ends in Buy. Buy sends
 * the entry id and redraws the entry on success.
 */
using Swift;
using UnityEngine;
using UnityEngine.UI;

using Game.Config;
using DraroTia;
using Swift.Lib;

public class ShopItemCtrl : MonoBehaviour
{
    private Transform itemPoint;
    private BonusCtrl itemCtrl;
    private Image icon;
    private Text numTxt;
    private GameObject sellOutOb;
    private ShopData data;

    private void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        icon = ctrls.GetCtrlComponent<Image>("Icon");
        numTxt = ctrls.GetCtrlComponent<Text>("Num");
        sellOutOb = ctrls.GetCtrl("Soldout");
        itemPoint = ctrls.GetCtrlComponent<Transform>("BonusPoint");
        // Created once per instance; later SetData calls only feed new data to this same
        // BonusCtrl.
        GameObject itemOb = GameObjectUtil.CreateItem(Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem"), itemPoint);
        itemCtrl = itemOb.GetComponent<BonusCtrl>();
        ctrls.GetCtrlComponent<Button>("btn").onClick.AddListener(OnItemClick);
    }

    public void SetData(ShopData data)
    {
        this.data = data;
        Refresh();
    }

    public void RefreshPrice()
    {
        // The price is white when CostMgr.Check returns null or empty for this cost type and
        // amount, and red for any other result.
        if (string.IsNullOrEmpty(CostMgr.Instance.Check(PlayerMgr.Instance.Player, data.Info.cost_type, data.Info.cost_num)))
        {
            numTxt.text = string.Format("<color=white>{0}</color>",data.Info.cost_num);
        }
        else
        {
            numTxt.text = string.Format("<color=red>{0}</color>", data.Info.cost_num);
        }
    }

    private void Refresh()
    {
        itemCtrl.SetData(data.Item);
        icon.sprite = IconMgr.GetBonus(data.Info.cost_type.ToString());
        sellOutOb.SetActive(data.SellOut);

        RefreshPrice();
    }

    private void Buy()
    {
        Dbase req = new Dbase();
        req.Add("id", data.Info.id);
        GameSession.Instance.SendAsyn(MsgID.CMD_SHOP_BUY, req, (res) =>
        {
            if(!Swift.Server.RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(res));
                return;
            }
            // Refresh re-reads the same ShopData, so the sold-out mask and price colour show
            // whatever that object holds when the reply arrives.
            Refresh();
        });
    }

    private void OnItemClick()
    {
        // Sold-out entries ignore clicks entirely, so no dialog opens and no request is sent.
        if (data.SellOut)
            return;

        // Items of type 22 get a detail dialog keyed by their "para" config id; the confirm
        // callback of either dialog hides it and then buys.
        if (data.Item.QueryInt("type") == 22)
        {
            int itemID = data.Item.QueryInt("para");
            ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemID);
            if (info.type == ItemTypeDefine.Equip)
            {
                DlgEquipInfo ctrl = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle).GetComponent<DlgEquipInfo>();
                ctrl.SetData_Tmp(data.Item.QueryInt("para"), string.Empty, true, (i, s) =>
                {
                    DlgMgr.Instance.HideDlg("CommonInfo/DlgEquipInfo");
                    Buy();
                });
            }
            else
            {
                DlgItemInfo ctrl = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle).GetComponent<DlgItemInfo>();
                // The item dialog also receives the "num" amount from the item data.
                ctrl.SetData_Buy(data.Item.QueryInt("para"), string.Empty, data.Item.QueryInt("num"), (i, s) =>
                {
                    DlgMgr.Instance.HideDlg("CommonInfo/DlgItemInfo");
                    Buy();
                });
            }
        }
        else
        {
            // Any other reward type buys through a plain OK/Cancel confirmation.
            SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("SHOPITEMCTRL_106", "提示"),
                LanguageMgr.Instance.GetText("SHOPITEMCTRL_106_1", "你确定要购买吗？"), () => { Buy(); });
        }
    }

}
