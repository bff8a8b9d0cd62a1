/*
 * Shows one row of a quick rank-up list. The first hero is the one ranked up, the rest are
 * materials, and a preview shows the next rank. The check button switches the row on or off. GetDB
 * turns a checked row into a request entry with the main token and the material tokens joined by
 * "&".
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RankUpFastItem : MonoBehaviour
{
    Transform mainPt;

    GameObject checkOb;

    /// <summary>
    /// The setter keeps the check mark in step with the flag.
    /// </summary>
    bool State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            checkOb.SetActive(state);
        }
    }

    bool state;

    Transform subLst;
    Transform rstPt;

    GameObject heroPrefab;
    HeroItemCtrl mainCtrl;
    HeroItemCtrl rstCtrl;

    List<Hero> heroLst;

    void Awake()
    {
        var ui = GetComponent<UICtrlPair>();
        mainPt = ui.GetCtrlComponent<Transform>("MainPt");
        subLst = ui.GetCtrlComponent<Transform>("SubLst");
        rstPt = ui.GetCtrlComponent<Transform>("RstPt");

        heroPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
        mainCtrl = GameObjectUtil.CreateItem(heroPrefab, mainPt).GetComponent<HeroItemCtrl>();
        rstCtrl = GameObjectUtil.CreateItem(heroPrefab, rstPt).GetComponent<HeroItemCtrl>();

        checkOb = ui.GetCtrl("CheckImg");
        var checkBtn = ui.GetCtrlComponent<Button>("CheckBtn");
        checkBtn.onClick.AddListener(() => {
            State = !State;
        });
    }

    /// <summary>
    /// An empty or null list unchecks the row and draws nothing; a non-empty list starts checked.
    /// </summary>
    public void SetData(List<Hero> heroLst)
    {
        this.heroLst = heroLst;
        if (heroLst == null || heroLst.Count == 0)
        {
            State = false;
            return;
        }
        State = true;

        //主角色
        mainCtrl.SetData(heroLst[0]);
        // The next rank is looked up from the hero's group and quality; the preview appears only
        // when that config exists.
        var nxtId = ConfigHelper.GetNextHeroRank(heroLst[0].hInfo.group, heroLst[0].Quality);
        //下一个join
        HeroInfo nxtInfo = ConfigMgr.Instance.GetHeroInfo(nxtId);
        if (nxtInfo != null)
        {
            rstCtrl.SetHero_Tmp(nxtId, heroLst[0].Level);
        }

        // Every hero after the first gets a new cell under subLst as a material.
        for (var i = 1; i < heroLst.Count; i++)
        {
            var ctrl = GameObjectUtil.CreateItem(heroPrefab, subLst).GetComponent<HeroItemCtrl>();
            ctrl.SetData(heroLst[i]);
        }
    }

    /// <summary>
    /// Returns null for an unchecked or empty row. Heroes with tokens A, B and C give token "A" and
    /// mats "B&amp;C"; a single hero gives an empty mats string.
    /// </summary>
    public Dbase GetDB()
    {
        if (!State || heroLst == null || heroLst.Count == 0)
        {
            return null;
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 1; i < heroLst.Count; i++)
        {
            sb.Append(heroLst[i].Token);
            if (i != heroLst.Count - 1)
            {
                sb.Append("&");
            }
        }
        var h = heroLst[0];
        var n = h.hInfo;

        return new Dbase() { { "token", h.Token }, { "mats", sb.ToString() } };
    }
}
