/*
 * Panel that shows the ten results of a ten-draw, with a button to draw ten again from the same
 * pool. Awake builds one BonusCtrl inside each child named 1 to 10. SetData fills those controls
 * in order, and the redraw button sends a request whose reply is passed back through SetData.
 */
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using Swift.Misc;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LotteryTenPanel : MonoBehaviour
{
    private BonusCtrl[] bonusCtrls;
    private Text costTxt;
    /// <summary>
    /// Pool type from the last SetData call, reused by the redraw request.
    /// </summary>
    private int type;

    void Awake()
    {
        UICtrlPair comp = GetComponent<UICtrlPair>();
        costTxt = comp.GetCtrlComponent<Text>("CostTxt");

        bonusCtrls = new BonusCtrl[10];
        var itemPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        // Child names are 1-based while array slots are 0-based, hence i - 1.
        for (int i = 1; i <= 10; ++i)
        {
            var itemGCObj = comp.GetCtrlComponent<Transform>(i.ToString());
            var go = GameObjectUtil.CreateItem(itemPrefab, itemGCObj);
            bonusCtrls[i - 1] = go.GetComponent<BonusCtrl>();
        }

        comp.GetCtrlComponent<Button>("TenBtn").onClick.AddListener(OnTenBtn);
        comp.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(OnBackBtn);
    }

    public void SetData(int type, List<Dbase> bonusLst)
    {
        // Stored before the size check, so a rejected list still updates the pool that the redraw
        // button uses.
        this.type = type;
        if (bonusLst == null || bonusLst.Count != 10)
        {
            return;
        }
        // Type 0 shows the standard ten-draw cost; any other type shows the camp cost.
        costTxt.text = type == 0 ? GlobalConst.LotteryTenCost.ToString() : GlobalConst.LotteryCampTenCost.ToString();
        for (int i = 0; i < 10; ++i)
        {
            var lotteryDb = bonusLst[i];
            int t = lotteryDb.QueryInt("type");
            int num = lotteryDb.QueryInt("num");
            int heroGid = lotteryDb.QueryInt("para");
            bool isHeightlight = false;
            // Type 21 entries are looked up as heroes, and a configured rank 5 hero gets the
            // highlighted state.
            if (t == 21)
            {
                HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(heroGid);
                isHeightlight = heroInfo != null && heroInfo.rank == 5;
            }
            if (isHeightlight)
            {
                bonusCtrls[i].SetData(t, num, heroGid, lotteryDb.QueryString("token"), HeroItemState.Highlight);
            }
            else
            {
                bonusCtrls[i].SetData(t, num, heroGid, lotteryDb.QueryString("token"), HeroItemState.Normal);
            }
        }
    }

    private void OnTenBtn()
    {
        Dbase req = new Dbase();
        req.Add("type", type);
        req.Add("times", 10);
        req.Add("costType", 1);
        GameSession.Instance.SendAsyn((int)RpcOperCode.LOTTERY_NEW_PACK, req, (res) =>
        {
            // On failure only a tip is shown and the old results stay; on success the new list
            // replaces them.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            var bonusLst = res.QueryDbaseList("bonusLst");
            SetData(type, bonusLst);
        });
    }

    private void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
}
