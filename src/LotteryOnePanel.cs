/*
 * Popup that shows one lottery reward in a single BonusCtrl, built once in Awake under Content.
 * The back button and a click on the background both just hide the popup.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;

using Game.Config;
using DraroTia.Business;

public class LotteryOnePanel : MonoBehaviour
{
    private BonusCtrl bonusCtrl;

    void Awake()
    {
        UICtrlPair comp = GetComponent<UICtrlPair>();

        var itemPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        var content = comp.GetCtrlComponent<Transform>("Content");
        var go = GameObjectUtil.CreateItem(itemPrefab, content);
        bonusCtrl = go.GetComponent<BonusCtrl>();

        comp.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        EventTriggerListener.Get(comp.GetCtrl("BG")).onPointerClick.AddListener((d) =>
        {
            gameObject.SetActive(false);
        });
    }

    public void SetData(List<Dbase> bonusLst)
    {
        // Any list that does not hold exactly one entry is ignored, which leaves the previous
        // reward on screen.
        if (bonusLst == null || bonusLst.Count != 1)
        {
            return;
        }

        var lotteryDb = bonusLst[0];
        int type = lotteryDb.QueryInt("type");
        int num = lotteryDb.QueryInt("num");
        // For hero rewards para holds the hero gid; for other types it is passed on unchanged.
        int heroGid = lotteryDb.QueryInt("para");

        bool isHighlight = false;
        if (type == BonusType.Hero)
        {
            HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(heroGid);
            // Only a configured rank 5 hero gets the highlighted state; an unknown gid falls back
            // to normal.
            isHighlight = heroInfo != null && heroInfo.rank == 5;
        }
        if (isHighlight)
        {
            bonusCtrl.SetData(type, num, heroGid, lotteryDb.QueryString("token"), HeroItemState.Highlight);
        }
        else
        {
            bonusCtrl.SetData(type, num, heroGid, lotteryDb.QueryString("token"), HeroItemState.Normal);
        }
    }
}
