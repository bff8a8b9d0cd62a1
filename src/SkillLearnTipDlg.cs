/*
 * Shows a skill tip. SetData draws the skill item for skgid and fills the property text from the
 * reward description of the skill GetSkillID returns for skgid and 1, turning literal \n sequences
 * into line breaks, or clears it when that config is missing. Clicking the background hides the
 * dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillLearnTipDlg : MonoBehaviour
{
    Image imgBg;
    GameObject skillItem;
    Text txtProp;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        imgBg = uiCtrlPair.GetCtrlComponent<Image>("imgBg");
        skillItem = uiCtrlPair.GetCtrl("skillItem");
        txtProp = uiCtrlPair.GetCtrlComponent<Text>("txtProp");
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener(d => { this.gameObject.SetActive(false); });
    }

    public void SetData(int skgid)
    {
        skillItem.transform.GetComponent<SkillTreeItem>().SetDataDlg(skgid);
        int skillid = Game.Config.ConfigHelper.GetSkillID(skgid, 1);
        Game.Config.SkillInfo skillInfo = Game.Config.ConfigMgr.Instance.GetSkillInfo(skillid);
        if (skillInfo != null)
        {
            txtProp.text = skillInfo.reward_desc.Replace("\\n", "\n");
        }
        else
        {
            txtProp.text = string.Empty;
        }
    }
}
