/*
 * Shows a currency-style reward: SetData picks the icon by reward type and prints the count. It
 * always applies the frame keyed "1", so the frame does not vary with type.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCoinCtrl : MonoBehaviour
{
    //==============================================================
    Image frame;
    Image icon;
    Text cntTxt;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        frame = uiCtrlPair.GetCtrlComponent<Image>("Frame");
        icon = uiCtrlPair.GetCtrlComponent<Image>("Icon");
        cntTxt = uiCtrlPair.GetCtrlComponent<Text>("CntTxt");
    }

    public void SetData(int type, int num)
    {
        icon.sprite = IconMgr.GetBonus(type.ToString());
        cntTxt.text = num.ToString();
        this.frame.sprite = IconMgr.GetComFrame("1");
    }
}
