/*
 * Shows an icon that IconMgr picks for a chance value; Awake must run before SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using DraroTia;

public class SkillArrowCtrl : MonoBehaviour
{
    private Image		icon;

	private void Awake()
	{
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        icon = ctrls.GetCtrlComponent<Image>("Icon");
	}

    public void SetData(int chance)
    {
        icon.sprite = IconMgr.GetProbability(chance);
    }
}
