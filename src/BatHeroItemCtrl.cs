/*
 * Drives one hero slot in a battle lineup. Awake caches the named child controls through
 * UICtrlPair and instantiates a HeroItem prefab under the hero anchor, and that prefab's
 * HeroItemCtrl then draws the portrait. SetHero fills the slot from a player Hero and forwards
 * portrait clicks through onClick. SetActor fills it from config by id and picks the left or right
 * name label by camp. SetNeili and ShowName change the extra label, the scale and the name
 * visibility afterwards, and every setter relies on the controls cached in Awake.
 */
using System;
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

public class BatHeroItemCtrl : MonoBehaviour
{
    //==============================================================

    Text lNameTxt;
    Text rNameTxt;
    Image numImg;
    Image leaderImg;
    Transform heroPoint;
    Text txtNeili;

    HeroItemCtrl heroCtrl;

    void Awake()
    {
        this.transSelf = this.transform;
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        lNameTxt = uiCtrlPair.GetCtrlComponent<Text>("LNameTxt");
        rNameTxt = uiCtrlPair.GetCtrlComponent<Text>("RNameTxt");
        numImg = uiCtrlPair.GetCtrlComponent<Image>("NumImg");
        leaderImg = uiCtrlPair.GetCtrlComponent<Image>("LeaderImg");
        heroPoint = uiCtrlPair.GetCtrlComponent<Transform>("HeroPoint");
        txtNeili = uiCtrlPair.GetCtrlComponent<Text>("txtNeili");
        GameObject go = GameObjectUtil.CreateItem(Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem"), heroPoint);
        // Moving the portrait to first sibling makes it draw behind the other children of the hero
        // anchor.
        go.transform.SetAsFirstSibling();
        heroCtrl = go.GetComponent<HeroItemCtrl>();
    }

    public Hero Hero;
    public int Order;
    public Action<Hero, int> onClick;

    public void SetHero(Hero hero, int order)
    {
        Hero = hero;
        Order = order;

        numImg.sprite = IconMgr.GetHeroNum(order.ToString());
        // A null hero hides the portrait anchor, but the name labels and leader icon keep their
        // previous state.
        heroPoint.gameObject.SetActive(hero != null);

        if (null != hero)
        {
            lNameTxt.gameObject.SetActive(true);
            rNameTxt.gameObject.SetActive(false);
            leaderImg.gameObject.SetActive(false);

            lNameTxt.text = hero.hInfo.name;
            // The portrait's token-and-id callback is wrapped so listeners receive the Hero
            // captured here together with the id.
            heroCtrl.SetData_Ins(hero.Token, (string token, int id) => { onClick?.Invoke(hero,id); });
        }
    }

    public void SetActor(int id, int order, int level, bool isNpc, int camp, string name)
    {
        // Camp 0 leaves the slot untouched. Camp 1 writes to the left label and any other value
        // writes to the right label, after both labels are blanked.
        if (camp  == 0)
            return;

        lNameTxt.text = "";
        rNameTxt.text = "";

        Text txt = camp == 1 ? lNameTxt : rNameTxt;
        this.leaderImg.gameObject.SetActive(false);

        numImg.sprite = IconMgr.GetHeroNum(order.ToString());
        if (isNpc)
        {
            NpcInfo info = ConfigMgr.Instance.GetNpcInfo(id);
            heroPoint.gameObject.SetActive(null != info);
            if (null != info)
            {
                this.leaderImg.gameObject.SetActive(1 == info.chief);
                txt.text = info.name;
                heroCtrl.SetNpc_Tmp(id);
            }
        }
        else
        {
            HeroInfo info = ConfigMgr.Instance.GetHeroInfo(id);
            heroPoint.gameObject.SetActive(null != info);
            if (null != info)
            {
                // Heroes show the name passed in, while NPCs above take their name from their
                // config entry.
                txt.text = name;
                heroCtrl.SetHero_Tmp(id, level);
            }
        }
    }

    private Transform transSelf;

    public void SetNeili(int nlID, float scale)
    {
        txtNeili.text = ConfigHelper.GetNeiliDesc(nlID);
        // The scale is applied uniformly to the whole slot, portrait and labels included.
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void ShowName(bool show)
    {
        lNameTxt.gameObject.SetActive(show);
        rNameTxt.gameObject.SetActive(show);
    }
}
