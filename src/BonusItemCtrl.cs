/*
 * Shows an item reward. SetData prints the count, sets the icon and frame from the item config,
 * then updates two optional extras from the same entry. SetTimeDesc shows a formatted line for
 * items of type 5 and hides it for other types. SetCompStar shows a compose star row only for
 * equipment. With a missing entry the time line is left as it was and the star row is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Business;

/// <summary>
/// 道具面板
/// </summary>
public class BonusItemCtrl : MonoBehaviour
{
    //==============================================================
    Image frame;
    Image icon;
    Text cntTxt;

    Text txtTime;

    GameObject goStar;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        frame = uiCtrlPair.GetCtrlComponent<Image>("Frame");
        icon = uiCtrlPair.GetCtrlComponent<Image>("Icon");
        cntTxt = uiCtrlPair.GetCtrlComponent<Text>("CntTxt");

        txtTime = uiCtrlPair.GetCtrlComponent<Text>("txtTime");
    }

    public void SetData(int itemId, int num)
    {
        cntTxt.text = num.ToString();

        ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(itemId);

        if (null == itemInfo)
        {
            // Only the icon falls back here; the frame keeps whatever sprite it had.
            icon.sprite = IconMgr.GetBonus("0");
        }
        else
        {
            icon.sprite = IconMgr.GetItem(itemInfo.icon.ToString());
            frame.sprite = IconMgr.GetComFrame(itemInfo.rank.ToString());
        }

        SetTimeDesc(itemInfo);
        this.SetCompStar(itemInfo);
    }

    private void SetTimeDesc(ItemInfo info)
    {
        if (null == info)
        {
            return;
        }

        switch (info.type)
        {
            case 5:
                if (txtTime != null)
                {
                    txtTime.gameObject.SetActive(true);
                    // Both branches format the item's sub_type into a localized template; relation
                    // 99 selects the other template.
                    if (info.relation == 99)
                    {
                        //已满
                        this.txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_2", ""), info.sub_type);
                    }
                    else
                    {
                        this.txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_1", ""), info.sub_type);
                    }
                }

                break;
            default:
                // The time line is hidden for other types; type 5 shows it again.
                if (null != txtTime)
                {
                    txtTime.gameObject.SetActive(false);
                }

                break;
        }
    }

    private void SetCompStar(ItemInfo info)
    {
        // The star row is loaded once from the ComposeStarCtrl prefab as a child of this control
        // and reused later, since goStar is assigned only here.
        if (null == goStar)
        {
            goStar = DlgMgr.Instance.LoadDlg("Ctrl/ComposeStarCtrl", this.transform);
        }

        if (null != info && info.type == ItemTypeDefine.Equip)
        {
            var ctrl = this.goStar.GetComponent<ComposeStarCtrl>();
            RankItemInfo rankItemInfo = ConfigMgr.Instance.GetRankItemInfo(info.level_id);

            if (null != ctrl && rankItemInfo != null)
            {
                // ComposeStarCtrl clears its stars on each call, so a reused row does not pile up
                // stars.
                ctrl.SetData(rankItemInfo.compose_star);
            }

            goStar.SetActive(true);
        }
        else
        {
            goStar.SetActive(false);
        }
    }
}
