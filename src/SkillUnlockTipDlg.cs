/*
 * Shows the result panel after a floor is unlocked: the floor's skills through the SkillTreeFloor
 * on skillList, plus the floor's rewards built from the bonusItem template. Clicking the
 * background image hides the panel.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillUnlockTipDlg : MonoBehaviour
{
    Text goTitle;
    Transform skillList;
    Image imgBg;
    Transform tfBonusList;
    GameObject bonusItem;

    void Awake()
    {
        UICtrlPair ucp = this.GetComponent<UICtrlPair>();
        goTitle = ucp.GetCtrlComponent<Text>("goTitle");
        skillList = ucp.GetCtrlComponent<Transform>("skillList");
        imgBg = ucp.GetCtrlComponent<Image>("imgBg");
        tfBonusList = ucp.GetCtrlComponent<Transform>("bonusList");
        bonusItem = ucp.GetCtrl("bonusItem");

        // The background image acts as a close area; any pointer click on it hides the whole
        // panel.
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d) =>
        {
            this.gameObject.SetActive(false);
        });
    }

    public void SetData(int floorindex)
    {
        GameObjectUtil.ClearChildren(skillList);
        skillList.GetComponent<SkillTreeFloor>().SetData(floorindex);
        LoadBonusList(floorindex);
    }

    void LoadBonusList(int floorindex)
    {
        GameObjectUtil.ClearChildren(tfBonusList);
        SkillTreeFloorInfo floorOrgInfo = ConfigMgr.Instance.GetSkillTreeFloorInfo(floorindex);
        List<Swift.Lib.Dbase> bonusItems = bnRewardHelper.GetRewards(floorOrgInfo.reward_id);
        foreach (Swift.Lib.Dbase db in bonusItems)
        {
            // Each reward entry is instantiated from the panel's own template and filled by
            // BonusCtrl.SetData.
            GameObjectUtil.CreateItem(bonusItem, tfBonusList).GetComponent<BonusCtrl>().SetData(db);
        }
    }

}
