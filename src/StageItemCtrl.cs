/*
 * Shows one main-line stage relative to the player's progress. SetData asks config for the stage
 * after Profile.MainStage and compares ids to mark this stage as passed, current or locked. Only
 * the current stage's fight object is visible, and clicking it enters the level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Game.Config;
using DraroTia;

public class StageItemCtrl : MonoBehaviour
{
    private Transform trans;
    private GameObject passOb;
    private GameObject lockOb;
    private GameObject figthOb;
    private Text stageTxt;
    private Text nameTxt;
    private GameObject bossOb;

    private StageInfo stageInfo;

    private void Awake()
    {
        trans = GetComponent<Transform>();

        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        passOb = ctrls.GetCtrl("PassOb");
        lockOb = ctrls.GetCtrl("LockOb");
        figthOb = ctrls.GetCtrl("FightOb");
        stageTxt = ctrls.GetCtrlComponent<Text>("StageTxt");
        nameTxt = ctrls.GetCtrlComponent<Text>("NameTxt");
        bossOb = ctrls.GetCtrl("BossOb");
        EventTriggerListener.Get(figthOb).onPointerClick.AddListener(delegate(PointerEventData d) {
            if (stageInfo != null)
            {
                DlgHelper.EnterMainLevel(stageInfo);
            }
        });
    }

    public Transform Trans
    {
        get { return trans; }
    }

    public void SetData(StageInfo stageInfo)
    {
        this.stageInfo = stageInfo;

        // Null clears stageInfo, so clicks do nothing, but it keeps whatever state was drawn
        // before.
        if (stageInfo == null)
            return;

        PlayerData player = PlayerMgr.Instance.Player;
        int nextStage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);

        // Ids are compared in order: with next stage 105, stage 104 is passed, 105 shows the fight
        // marker and 106 is locked.
        passOb.SetActive(stageInfo.id < nextStage);
        lockOb.SetActive(stageInfo.id > nextStage);
        figthOb.SetActive(stageInfo.id == nextStage);

        stageTxt.text = stageInfo.process_desc;
        nameTxt.text = stageInfo.name;
        // The boss marker shows on the current and later stages whose level_type is 0, and never
        // on passed ones.
        bossOb.SetActive(stageInfo.id >= nextStage && stageInfo.level_type == 0);
    }
}
