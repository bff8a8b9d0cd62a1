/*
 * Renders one skill tree floor by gathering the configured skill groups for that floor, ordering
 * them by id and creating one SkillTreeItem for each. It then shows either an activate button or a
 * lock icon, depending on the floor's open state in the player's GrowProfile. Both controls open
 * SkillUnlockDlg for this floor, and the lock version opens it with unlocking disabled. The same
 * component is also placed inside the unlock dialogs. There, whether a btnactivate control exists
 * decides how the items fill themselves.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeFloor : MonoBehaviour
{
    GameObject goItem;
    Transform tfContainer;
    Button btnActivate;
    GameObject goLockIcon;
    GameObject goDownIcon;

    /// <summary>
    /// Kept from SetData so the click handlers can pass the same floor to SkillUnlockDlg.
    /// </summary>
    int floor;
    void Awake()
    {
        UICtrlPair ucp = this.GetComponent<UICtrlPair>();
        goItem = ucp.GetCtrl("item");
        tfContainer = ucp.GetCtrlComponent<Transform>("container");
        btnActivate = ucp.GetCtrlComponent<Button>("btnactivate");
        goLockIcon = ucp.GetCtrl("lockicon");
        goDownIcon = ucp.GetCtrl("downicon");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int floorindex)
    {
        floor = floorindex;
        // 1. 获取当前floor的所有技能组
        List<SkillTreeInfo> list = new List<SkillTreeInfo>();
        // Scans every configured skill entry and keeps those whose floor matches this one.
        foreach(SkillTreeInfo info in ConfigMgr.Instance.GetSkillTreeInfos().Values)
        {
            if(info.floor == floor)
            {
                list.Add(info);
            }
        }

        // 2. 排序
        list.Sort((a, b) =>
        {
            // Orders by id ascending, so ids 12, 5, 9 display as 5, 9, 12 regardless of the
            // dictionary's enumeration order.
            return a.id.CompareTo(b.id);
        });

        // 3. 顺序显示
        GameObjectUtil.ClearChildren(tfContainer);
        for(int i=0;i<list.Count;i++)
        {
            AddItem(list[i].skill_group);
        }

        // The activate button appears only for a closed floor directly after an open one. Floor 3
        // shows it when floor 3 is 0 and floor 2 is 1. If floor 2 were also 0, floor 3 would fall
        // through to the lock branch.
        if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(floor) == 0 && PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(floor - 1) == 1)
        {
            if (btnActivate != null)
            {
                btnActivate.gameObject.SetActive(true);
                btnActivate.onClick.AddListener(OnBtnActivateClick);
                
                SkillTreeFloorInfo info = ConfigMgr.Instance.GetSkillTreeFloorInfo(floor);
                // A red point marks the button when the floor's condition group is already
                // satisfied, so unlocking can proceed.
                if (bnCommonHelper.IsCondGpActive(PlayerMgr.Instance.Player, info.condition))
                {
                    RedPointHelper.Instance.ShowRedPoint(btnActivate.transform);
                }

                goDownIcon.SetActive(false);
            }
        }
        else if(PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(floor) == 0)
        {
            if(goLockIcon != null)
            {
                goLockIcon.SetActive(true);
                goLockIcon.GetComponent<Button>().onClick.AddListener(OnBtnLockClick);
            }
        }
    }

    private void AddItem(int skgid)
    {
        GameObject goItem = GameObjectUtil.CreateItem(this.goItem, tfContainer);
        if (goItem != null)
        {
            SkillTreeItem item = goItem.GetComponent<SkillTreeItem>();
            // The presence of btnActivate selects the item mode. Floors without that control use
            // SetDataDlg, which shows only icon and name without learned state.
            if(btnActivate!=null)
            {
                item.SetData(skgid);
            }
            else
            {
                item.SetDataDlg(skgid);
            }
        }
    }

    void OnBtnActivateClick()
    {
        GameObject goDlg = DlgMgr.Instance.ShowDlg("SkillUnlockDlg", DlgGroup.Middle);
        if (goDlg != null)
        {
            goDlg.GetComponent<SkillUnlockDlg>().SetData(floor);
        }
    }

    void OnBtnLockClick()
    {
        GameObject goDlg = DlgMgr.Instance.ShowDlg("SkillUnlockDlg", DlgGroup.Middle);
        if (goDlg != null)
        {
            // Passing false hides the unlock button, so a locked floor's details can be viewed but
            // not unlocked.
            goDlg.GetComponent<SkillUnlockDlg>().SetData(floor, false);
        }
    }
}
