/*
 * Shows the confirmation dialog for unlocking a skill tree floor. SetData stores the floor and
 * fills three sections: a floor preview through the SkillTreeFloor on skillList, the condition
 * list and the floor's rewards. It also shows or hides the unlock button according to canUnlock.
 * The condition list decides through SetUnlockBtnActive whether that button is interactable.
 * Pressing it sends the stored floor to the server. On success the dialog hides itself and opens
 * SkillUnlockTipDlg for the same floor.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillUnlockDlg : MonoBehaviour
{
    GameObject goConItem;
    Transform tfConContainer;
    GameObject unlockTip;
    Transform skillList;
    Transform bonusList;
    Button btnUnlock;
    Button btnCancel;

    /// <summary>
    /// Shared by SetData, the unlock request and the success callback, so all three refer to the
    /// same floor.
    /// </summary>
    int floor = 0;
    public void Awake()
    {
        UICtrlPair ucp = this.GetComponent<UICtrlPair>();
        goConItem = ucp.GetCtrl("conditionItem");
        tfConContainer = ucp.GetCtrlComponent<Transform>("conditionContainer");
        unlockTip = ucp.GetCtrl("unlockTip");
        skillList = ucp.GetCtrlComponent<Transform>("skillList");
        bonusList = ucp.GetCtrlComponent<Transform>("bonusList");
        btnUnlock = ucp.GetCtrlComponent<Button>("btnUnlock");
        btnCancel = ucp.GetCtrlComponent<Button>("btnCancel");

        btnUnlock.onClick.AddListener(OnBtnUnlock);
        btnCancel.onClick.AddListener(OnBtnCancel);
    }

    public void SetData(int floorindex, bool canUnlock = true)
    {
        this.floor = floorindex;
        LoadSkillFloor(floorindex);
        LoadCondition(floorindex);
        LoadBonusList(floorindex);
        if(!canUnlock)
        {
            btnUnlock.gameObject.SetActive(false);
        }
        else
        {
            btnUnlock.gameObject.SetActive(true);
        }
    }

    void LoadSkillFloor(int floorindex)
    {
        GameObjectUtil.ClearChildren(skillList);
        // The preview reuses SkillTreeFloor, which clears and refills its own container with that
        // floor's items.
        skillList.GetComponent<SkillTreeFloor>().SetData(floorindex);
    }

    void LoadCondition(int floorindex)
    {
        GameObjectUtil.ClearChildren(tfConContainer);
        SkillTreeFloorInfo floorInfo = ConfigMgr.Instance.GetSkillTreeFloorInfo(floorindex);
        // With no floor config the method returns early, and the button and tip keep their
        // previous state.
        if(floorInfo == null)
        {
            return;
        }
        // Condition 0 means no conditions; the unlock button is enabled and the tip hidden.
        if (floorInfo.condition == 0)
        {
            unlockTip.SetActive(false);
            SetUnlockBtnActive(true);
            return;
        }

        List<CondInfo> infos = ConfigHelper.GetConditionsInGp(floorInfo.condition);
        DraroTia.PlayerData player = PlayerMgr.Instance.Player;

        GameObject goCon = null;
        Text txtDesc = null;
        // Starts as true, and any unmet condition sets it to false. States 1, 0, 1 give false. An
        // empty condition list leaves it true, so the button is enabled.
        bool canActive = true;
        foreach(CondInfo info in infos)
        {
            goCon = GameObjectUtil.CreateItem(goConItem, tfConContainer);
            // The condition row template must contain children named "Desc" and "Sign"; Find looks
            // them up by those names.
            txtDesc = goCon.transform.Find("Desc").GetComponent<Text>();
            txtDesc.text = info.desc;
            // A condition state of 1 counts as met and shows the sign; any other value counts as
            // unmet.
            if (player.GrowProfile.GetCondState(info.id) == 1)
            {

                // unlockTip is set on every pass, so its final visibility follows the last
                // condition in the list. States 0 then 1 end with the tip hidden while the button
                // stays disabled.
                unlockTip.SetActive(false);
                txtDesc.color = Color.white;
                goCon.transform.Find("Sign").gameObject.SetActive(true);
            }
            else
            {
                unlockTip.SetActive(true);
                txtDesc.color = new Color(1, 0.4117647f, 0.41960785f, 1);
                goCon.transform.Find("Sign").gameObject.SetActive(false);
                canActive = false;
            }
        }
        SetUnlockBtnActive(canActive);
    }

    void LoadBonusList(int floorindex)
    {
        GameObjectUtil.ClearChildren(bonusList);
        SkillTreeFloorInfo floorOrgInfo = ConfigMgr.Instance.GetSkillTreeFloorInfo(floorindex);
        List<Swift.Lib.Dbase> bonusItems = bnRewardHelper.GetRewards(floorOrgInfo.reward_id);
        // The reward row prefab is loaded from Resources on every call rather than taken from the
        // dialog's controls.
        GameObject prefeb = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        foreach (Swift.Lib.Dbase db in bonusItems)
        {
            GameObjectUtil.CreateItem(prefeb, bonusList).GetComponent<BonusCtrl>().SetData(db);
        }
    }
    void SetUnlockBtnActive(bool enable)
    {
        btnUnlock.interactable = enable;
        // The label is found as a child named "Text" under the unlock button.
        Text txtActive = btnUnlock.transform.Find("Text").GetComponent<Text>();
        if(enable)
        {
            txtActive.color = new Color(1, 0.96862745098f, 0.4509803921568f, 1);
        }
        else
        {
            txtActive.color = Color.white;
        }

        TweenScale tweenScale = btnUnlock.GetComponent<TweenScale>();
        // The tween is reset to its start before being toggled, so a disabled button does not stay
        // frozen partway through the animation.
        tweenScale.ResetToBeginning();
        tweenScale.enabled = enable;
    }

    void OnBtnUnlock()
    {
        Swift.Lib.Dbase req = new Swift.Lib.Dbase();
        // The request carries the floor under the key "fr".
        req.Add("fr", floor);
        GameSession.Instance.SendAsyn(MsgID.CMD_SKILL_ACTIVATEFLOOR, req, OnUnlockCallback);
    }

    void OnBtnCancel()
    {
        this.gameObject.SetActive(false);
    }

    void OnUnlockCallback(Swift.Lib.Dbase db)
    {
        if (Swift.Server.RpcResponseUtil.IsSuccessAll(db))
        {
            this.gameObject.SetActive(false);

            GameObject goOk = DlgMgr.Instance.ShowDlg("SkillUnlockTipDlg", DlgGroup.Middle);
            if (goOk != null)
            {
                goOk.GetComponent<SkillUnlockTipDlg>().SetData(floor);
            }
        }
        else
        {
            // On failure the dialog stays open and shows the server's response description as a
            // tip.
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(db));
        }
    }
}
