/*
 * Shows an equipment reward. SetData looks up the item config and sets the frame by rank, the icon
 * and the count. It then rebuilds the star row by cloning the star template once per compose star
 * of the item's rank entry.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

public class BonusEquipCtrl : MonoBehaviour
{
    //==============================================================
    Image frame;
    Image icon;
    Text cntTxt;

    GameObject goStar;
    Transform tfStar;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        frame = uiCtrlPair.GetCtrlComponent<Image>("Frame");
        icon = uiCtrlPair.GetCtrlComponent<Image>("Icon");
        cntTxt = uiCtrlPair.GetCtrlComponent<Text>("CntTxt");

        goStar = uiCtrlPair.GetCtrl("goStar");
        tfStar = uiCtrlPair.GetCtrlComponent<Transform>("tfStar");
    }

    public void SetData(int equipId, int num)
    {
        ItemInfo equipInfo = ConfigMgr.Instance.GetItemInfo(equipId);
        if (null == equipInfo)
        {
            // An unknown id returns before anything changes, leaving the previous display in
            // place.
            return;
        }
        this.frame.sprite = IconMgr.GetComFrame(equipInfo.rank.ToString());
        this.icon.sprite = IconMgr.GetEquip(equipInfo.icon.ToString());
        cntTxt.text = num.ToString();

        // Old stars are cleared first. With 3 compose stars, three clones end up under the star
        // container; with 0 or no rank entry there are none.
        GameObjectUtil.ClearChildren(tfStar);
        RankItemInfo rankItemInfo = ConfigMgr.Instance.GetRankItemInfo(equipInfo.level_id);
        if (null != goStar && rankItemInfo != null && rankItemInfo.compose_star > 0)
        {
            for (int i = 0; i < rankItemInfo.compose_star; i++)
                GameObjectUtil.CreateItem(goStar, tfStar);
        }
    }
}
