/*
 * Shows one shop entry: the reward, a price coloured by whether the player can pay it, and a
 * sold-out state. SetData stores the entry and redraws it. On a buy click, a full bag stops the
 * purchase; otherwise the entry id goes to the server. A successful reply shows the rewards,
 * reloads the entry from the player's shop page and redraws.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新商店,远古战场的样式
/// </summary>
public class NewShopItemCtrl : MonoBehaviour
{
    Transform itemPoint;
    BonusCtrl itemCtrl;
    Image icon;
    Text numTxt;
    Text itemTxt;
    Button btnBuy;
    GameObject sellOutOb;

    ShopData data;
    
    void Awake()
    {
        var ui = GetComponent<UICtrlPair>();
        icon = ui.GetCtrlComponent<Image>("Icon");
        numTxt = ui.GetCtrlComponent<Text>("Num");
        sellOutOb = ui.GetCtrl("Soldout");
        itemPoint = ui.GetCtrlComponent<Transform>("BonusPoint");
        btnBuy = ui.GetCtrlComponent<Button>("btnBuy");
        itemTxt = ui.GetCtrlComponent<Text>("itemTxt");

        // The bonus cell is created once, and each Refresh fills it again.
        var go = GameObjectUtil.CreateItem(Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem"), itemPoint);
        itemCtrl = go.GetComponent<BonusCtrl>();

        btnBuy.onClick.AddListener(OnBtnBuy);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void SetData(ShopData data)
    {
        // Buying reads this data, so SetData must run before the buy button is usable.
        this.data = data;
        Refresh();
    }

    /// <summary>
    /// 刷新价格显示
    /// </summary>
    public void RefreshPrice()
    {
        // An empty result from CostMgr.Check draws the price in white; any other result draws it
        // in red.
        if (string.IsNullOrEmpty(CostMgr.Instance.Check(PlayerMgr.Instance.Player, data.Info.cost_type, data.Info.cost_num)))
        {
            numTxt.text = String.Format("<color=white>{0}</color>", data.Info.cost_num);
        }
        else
        {
            numTxt.text = String.Format("<color=red>{0}</color>", data.Info.cost_num);
        }
    }


    void Refresh()
    {
        ShowName();
        itemCtrl.SetData(data.Item);
        // Shows the "Understood" mark when the item's para maps to a skill the player already has;
        // it is hidden otherwise.
        if (bnCommonHelper.GetSkillByItemId(PlayerMgr.Instance.Player, data.Item.QueryInt("para")) != null)
        {
            transform.Find("Understood").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Understood").gameObject.SetActive(false);
        }
        icon.sprite = IconMgr.GetBonus(data.Info.cost_type.ToString());
        // A sold-out entry shows its marker and hides the buy button.
        sellOutOb.SetActive(data.SellOut);
        btnBuy.gameObject.SetActive(!data.SellOut);

        RefreshPrice();
    }

    /// <summary>
    /// Only type 22 sets the name text; for other types, or when the item or rank config is
    /// missing, the previous text stays. The rank colour goes into the colour tag after "#".
    /// </summary>
    void ShowName()
    {
        Dbase item = data.Item;
        int type = item.QueryInt("type");
        int para = item.QueryInt("para");
        //道具
        switch (type)
        {
            case 22: //经验书
                {
                    int id = para;
                    ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
                    if (info != null)
                    {
                        var rank = ConfigMgr.Instance.GetRankInfo(info.rank);
                        if(rank != null)
                        {
                            itemTxt.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
                        }
                    }
                }
                break;
        }
    }

    void OnBtnBuy()
    {
        // A full bag stops the purchase before any request is sent.
        if (PlayerMgr.Instance.Player.StuffMgr.IsFull())
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NEWSHOPITEMCTRL_91", "背包容量已达上限，无法购买！"));
            return;
        }

        // The request carries only the shop entry id; lst is built just for the reward tip.
        Dbase para = new Dbase();
        para.Add("id", data.Info.id);

        List<Dbase> lst = new List<Dbase>();
        lst.Add(data.Item);

        GameSession.Instance.SendAsyn(MsgID.CMD_SHOP_BUY, para, (res) => {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
            }
            else
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(lst));

                // The entry is read again from its page by id. If the lookup fails, the old data
                // is kept and still redrawn.
                ShopData newData = (ShopData)PlayerMgr.Instance.Player.GetShop(data.Info.page).Query(data.Info.id.ToString());
                if (newData != null)
                {
                    this.data = newData;
                }
                Refresh();
                RedPointMgr.Instance.Perform(2, null);
            }
        }, true, 4000, false);
    }
}
