/*
 * Plays the round-change banner. DoSwitch writes the round number into the text, replays the
 * background and text tweens, and schedules onComplete after the background tween's duration plus
 * its delay. Init and SetData do nothing.
 */
using System;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class SwitchActType
{
    public const int Switch = 1;
}

public class CSwitchNode : CNode
{
    Text switchTxt;
    TweenAlpha switchBgTa;
    TweenAlpha switchTxtTa;
    TweenPosition switchTxtTp;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        switchTxt = pair.GetCtrlComponent<Text>("SwitchTxt");
        switchBgTa = pair.GetCtrlComponent<TweenAlpha>("SwitchBG");        
        switchTxtTa = pair.GetCtrlComponent<TweenAlpha>("SwitchTxt");
        switchTxtTp = pair.GetCtrlComponent<TweenPosition>("SwitchTxt");
    }
    protected override void Start()
    {
        CAct act = null;
        act = new CAct(switchBgTa.duration + switchBgTa.delay);
        actDic.Add(SwitchActType.Switch, act);
    }
    public override void Init(params object[] args)
    {

    }
    public override void SetData(params object[] args)
    {

    }
    public void DoSwitch(Action onComplete, params object[] args)
    {
        DoAct(SwitchActType.Switch, onComplete);
        int index = (int)args[0];
        // args[0] must be an int. It is inserted into the localized round template as given.
        switchTxt.text = string.Format(LanguageMgr.Instance.GetText("CSWITCHNODE_48","第{0}场"), index);
        switchBgTa.RePlay(true);
        switchTxtTa.RePlay(true);
        switchTxtTp.RePlay(true);
    }
}
