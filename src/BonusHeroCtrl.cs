/*
 * Shows a hero reward through a HeroItem prefab instantiated in Awake as a child of this object.
 * SetData draws the hero id with the given state and prints the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusHeroCtrl : MonoBehaviour
{
    //==============================================================
    Text cntTxt;
    HeroItemCtrl heroCtrl;
    string token;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        cntTxt = uiCtrlPair.GetCtrlComponent<Text>("CntTxt");
        GameObject go = GameObjectUtil.CreateItem(Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem"), transform);
        heroCtrl = go.GetComponent<HeroItemCtrl>();
    }

    public void SetData(int heroId, int num, string htoken = "", HeroItemState state = HeroItemState.Normal)
    {
        token = htoken;

        // The level passed to the portrait is fixed at 1 whatever the reward.
        heroCtrl.SetHero_Tmp(heroId, 1);
        heroCtrl.SetState(state);
        cntTxt.text = num.ToString();
    }

    void OnClick(string tk, int gid)
    {
    }
}
