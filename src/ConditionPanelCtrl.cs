/*
 * Lists the conditions of a condition group and reports whether the player meets all of them.
 * SetData_ItemInfo rebuilds one text row per condition and colours each by the player's stored
 * state for it. It also keeps a summary line whose text and colour follow the group result.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;

/// <summary>
/// 重用：使用条件提示，课程详情
/// </summary>
public class ConditionPanelCtrl : MonoBehaviour
{
    //==============================================================
    Text txtTitle;
    GameObject goItem;
    Text txtUnlockTip;
    Transform tfContainer;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        txtTitle = uiCtrlPair.GetCtrlComponent<Text>("txtTitle");
        goItem = uiCtrlPair.GetCtrl("goItem");
        txtUnlockTip = uiCtrlPair.GetCtrlComponent<Text>("txtUnlock");
        tfContainer = uiCtrlPair.GetCtrlComponent<Transform>("tfContainer");
    }

    public void SetData_ItemInfo(int cid, out bool canUse)
    {
        GameObjectUtil.ClearChildren(tfContainer);
        var conditions = ConfigHelper.GetConditionsInGp(cid);

        PlayerData data = PlayerMgr.Instance.Player;

        // canUse starts true, so an empty group yields true and leaves the summary line as it was.
        canUse = true;

        Text txtTemp;
        foreach (var value in conditions)
        {
            txtTemp = GameObjectUtil.CreateItem(goItem, tfContainer).GetComponentInChildren<Text>();
            txtTemp.text = value.desc;

            // State 1 counts as met and any other value as unmet. The met text is written only
            // while no earlier condition failed, so one unmet condition keeps the unmet message to
            // the end.
            if (1 == data.GrowProfile.GetCondState(value.id))
            {
                //满足
                if (canUse)
                    txtUnlockTip.text = LanguageMgr.Instance.GetText("CONDITIONPANELCTRL_40", "使用条件已满足");
                txtTemp.color = new Color(0.8078431f, 0.9843137f, 0.8705882f);
            }
            else
            {
                txtUnlockTip.text = LanguageMgr.Instance.GetText("CONDITIONPANELCTRL_46", "使用条件不足");
                txtTemp.color = new Color(1, 0.4117647f, 0.4196079f);
                canUse = false;
            }
            // The summary line takes the colour and text of the whole group: unmet once any
            // condition listed is unmet.
            txtUnlockTip.color = canUse ? txtTemp.color : new Color(1, 0.4117647f, 0.4196079f);
        }
    }
}
