/*
 * Shows a fill bar. SetData writes the value directly into the image's fillAmount, which Unity
 * clamps to the range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyCtrl : MonoBehaviour
{
    //==============================================================
    Image fillImg;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        fillImg = uiCtrlPair.GetCtrlComponent<Image>("FillImg");
    }

    /// <summary>
    /// 体力填充
    /// </summary>
    /// <param name="fillAmount">(0~1]</param>
    public void SetData(float fillAmount)
    {
        fillImg.fillAmount = fillAmount;
    }
}
