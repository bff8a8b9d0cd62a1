/*
 * Builds the skill tree screen by clearing the content container and creating one floor row per
 * configured floor, each filled by SkillTreeFloor.SetData with the floor key. SetData rebuilds and
 * scrolls so the last open floor is in view. Player sync callbacks and changes to the "skf" value
 * rebuild without scrolling. Both subscriptions are made in Awake and removed in OnDestroy. The
 * three buttons open the rule or plan dialogs, or hide this screen.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeDlg : MonoBehaviour
{
    Button btnInfo;
    Button btnBack;
    Button btnPlan;

    Transform tfContainer;
    GameObject floorItem;

    List<GameObject> obFloorItems;

    /// <summary>
    /// Public entry point: rebuilds with scrolling, whereas the data-change callbacks rebuild
    /// without moving the view.
    /// </summary>
    public void SetData()
    {
        LoadSkillTree(true);
    }

    void Awake()
    {
        UICtrlPair ucp = this.GetComponent<UICtrlPair>();
        btnInfo = ucp.GetCtrlComponent<Button>("btnInfo");
        btnBack = ucp.GetCtrlComponent<Button>("btnBack");
        btnPlan = ucp.GetCtrlComponent<Button>("btnPlan");
        tfContainer = ucp.GetCtrlComponent<Transform>("tfContent");
        floorItem = ucp.GetCtrl("floorItem");

        btnInfo.onClick.AddListener(OnBtnInfo);
        btnBack.onClick.AddListener(OnBtnBack);
        btnPlan.onClick.AddListener(OnBtnPlan);

        // The instance ID string keys this registration, so OnDestroy removes exactly this one and
        // several open instances do not overwrite each other.
        IDirtyObject.RegisterSyncRoutine(SyncConst.PLAYER, this.GetInstanceID().ToString(), OnSyncPlayerData);

        // Rebuilds on any change to the "skf" value; the listener is removed in OnDestroy.
        PlayerMgr.Instance.Player.GrowProfile.AddListener("skf", OnSkillFloorChanged);
    }

    void OnDestroy()
    {
        IDirtyObject.UnregisterSyncRoutine(SyncConst.PLAYER, this.GetInstanceID().ToString());
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("skf", OnSkillFloorChanged);
    }

    private void LoadSkillTree(bool doScroll = true)
    {
        // Old rows are removed first so repeated rebuilds from the callbacks do not stack
        // duplicate floors.
        GameObjectUtil.ClearChildren(tfContainer);
        // 显示技能树
        Dictionary<int, SkillTreeFloorInfo> infos = ConfigMgr.Instance.GetSkillTreeFloorInfos();
        GameObject goItem = null;

        // Counts the floors whose GrowProfile value is 1, which are the open ones; only used to
        // pick the scroll offset.
        int counter = 0;
        foreach (KeyValuePair<int, SkillTreeFloorInfo> info in infos)
        {
            goItem = GameObjectUtil.CreateItem(floorItem, tfContainer);
            if (goItem != null)
            {
                goItem.GetComponent<SkillTreeFloor>().SetData(info.Key);
                if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(info.Key) == 1)
                {
                    counter++;
                }
            }
        }
        if (doScroll)
        {
            Vector2 position = tfContainer.localPosition;
            // Moves the content up by one row height per open floor beyond the first. With 3 open
            // floors and a row height of 200, y = 2 × 200 = 400. With no open floors the result is
            // -200, which the clamp below turns into 0.
            position.y = (counter - 1) * floorItem.GetComponent<RectTransform>().rect.height;
            if (position.y < 0)
            {
                position.y = 0;
            }
            tfContainer.localPosition = position;
        }
    }

    #region 监听数据回调
    void OnSyncPlayerData(IDirtyObject d, Swift.Lib.Dbase db, Swift.Lib.Dbase dirtyFields)
    {
        // Updates arriving while the screen is hidden are dropped; the next SetData call rebuilds
        // from current data anyway.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        if (d != null)
        {
            // Only Skill objects trigger a rebuild. Any exception is logged by message so it does
            // not escape into the sync routine.
            try
            {
                if (d is Skill)
                {
                    LoadSkillTree(false);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// Both values are ignored; the whole tree is rebuilt from the current profile.
    /// </summary>
    void OnSkillFloorChanged(object oldval, object newval)
    {
        LoadSkillTree(false);
    }
    #endregion

    void OnBtnInfo()
    {
        GameObject goDlg = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        goDlg.GetComponent<RuleDlg>().SetData(15);
    }

    void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }
    void OnBtnPlan()
    {
        GameObject goDlg = DlgMgr.Instance.ShowDlg("PlanDlg", DlgGroup.Middle);
        if (goDlg != null)
        {
            goDlg.GetComponent<PlanDlg>().SetData(false);
        }
        // The plan dialog replaces this screen, so it is hidden after the plan dialog has been
        // opened.
        this.gameObject.SetActive(false);
    }
}
