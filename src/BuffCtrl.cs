/*
 * Shows one buff with its icon, stack count and remaining rounds. SetData loads the buff config,
 * and a click opens a tip dialog with that config's name and description, anchored at the icon.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

public class BuffCtrl : MonoBehaviour
{
    //==============================================================
    Image icon;
    Text roundTxt;
    Text multipleTxt;

    BuffInfo info;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        icon = uiCtrlPair.GetCtrlComponent<Image>("Icon");
        roundTxt = uiCtrlPair.GetCtrlComponent<Text>("RoundTxt");
        multipleTxt = uiCtrlPair.GetCtrlComponent<Text>("MultipleTxt");

        EventTriggerListener.Get(this.gameObject).onPointerClick.AddListener((d) =>
        {
            // Before any SetData, or for an unknown buff id, the click does nothing.
            if (null != this.info)
            {
                DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle).GetComponent<TipDlg>()
                    .SetData(this.info.name, LanguageMgr.Instance.GetText("BUFFCTRL_32", "描述：") + this.info.desc, icon.transform);
            }
        });
    }

    int round;
    public void SetData(int id, int multiple, int round)
    {
        this.round = round;

        this.info = ConfigMgr.Instance.GetBuffInfo(id);

        if (null != info)
            this.icon.sprite = IconMgr.GetBuff(info.icon);

        this.roundTxt.text = round.ToString();
        this.multipleTxt.text = multiple.ToString();
    }

    public void OnSwitchRound()
    {
        // Each call decrements the stored round and reprints it; starting from 3, two calls show
        // 1.
        roundTxt.text = (--this.round).ToString();
    }
}
