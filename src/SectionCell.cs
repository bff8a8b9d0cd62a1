/*
 * Drives one section button in a section list. Awake finds the named child controls and wires up
 * the Button click. SetData stores the id, state and callback, sets the name from section config,
 * picks one of three displays by state, and then refreshes the red-point badge. The unlocked
 * display shows either a tip for the last section being conquered or a progress percentage. It
 * also shows a requirement badge when the player's NeiliID is below the section's requirement. A
 * click reports the stored id and state to the callback.
 */
using System;
using Swift.Lib;
using UnityEngine.EventSystems;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

public class SectionCell : MonoBehaviour
{
    private Text txtName;                                    //小节名称
    private Text txtTip;                                     //提示消息
    private GameObject goRedP;                               //红点
    private GameObject goWorking;
    private GameObject goDemand;

    private int sectionID;
    private int state;
    private Action<int, int> OnBtnDown;

    void Awake()
    {
        UICtrlPair ucp = GetComponent<UICtrlPair>();
        txtName = ucp.GetCtrlComponent<Text>("txtName");
        txtTip = ucp.GetCtrlComponent<Text>("txtTip");
        goWorking = ucp.GetCtrl("goWorking");
        goRedP = ucp.GetCtrl("goRedP");
        goDemand = ucp.GetCtrl("goDemand");

        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnBtnClick);

    }
    public void SetData(int sectionID, Action<int, int> OnSectionBtnDown, int state)
    {
        this.state = state;
        this.sectionID = sectionID;
        this.OnBtnDown = OnSectionBtnDown;

        MapSectionInfo minfo = ConfigMgr.Instance.GetMapSectionInfo(sectionID);
        // The id, state and callback are already stored, so clicks still report them. The display
        // and red point are left as they were before this call.
        if (minfo == null)
        {
            return;
        }

        txtName.text = minfo.name;
        
        // A state other than 0, 1 or 2 leaves the display unchanged, but the red point is still
        // refreshed.
        switch (state)
        {
            case 0:     //已完成
                ShowCompleteInfo();
                break;
            case 1:     //未完成
                ShowUnlockInfo();
                break;
            case 2:     //已上锁
                ShowLockInfo();
                break;
        }
        this.SetRedPoint();
    }

    void ShowCompleteInfo()
    {
        this.txtName.gameObject.SetActive(true);
        this.txtTip.gameObject.SetActive(true);
        this.goWorking.SetActive(false);
        this.goDemand.SetActive(false);
        this.txtTip.text = LanguageMgr.Instance.GetText("SECTIONCELL_69", "已摆平");
    }

    void ShowUnlockInfo()
    {
        this.txtName.gameObject.SetActive(true);
        this.txtTip.gameObject.SetActive(true);
        this.goWorking.SetActive(true);
        // The name is recolored only in this state. The other two displays do not set its color.
        DlgHelper.ChangeColor(txtName, "FFF773FF");
        if (DraroTia.Business.bnCommonHelper.GetLastConqueringSection(PlayerMgr.Instance.Player) == sectionID)
        {
            txtTip.text = LanguageMgr.Instance.GetText("SECTIONCELL_82", "在此闯荡");
        }
        else
        {
            float prgrs = DraroTia.Business.bnCommonHelper.GetPlayerSectionProgress(PlayerMgr.Instance.Player, sectionID);
            // Progress is a fraction that is multiplied by 100 and shown with two decimals, so
            // 0.4567 shows as 45.67.
            txtTip.text = string.Format(LanguageMgr.Instance.GetText("SECTIONCELL_86", "进度:{0:F2}%"), prgrs * 100);
        }

        MapSectionInfo minfo = ConfigMgr.Instance.GetMapSectionInfo(sectionID);
        if(minfo == null)
        {
            return;
        }
        NeiliInfo ninfo = ConfigMgr.Instance.GetNeiliInfo(minfo.require);
        // If the required entry is missing, goDemand keeps whatever visibility it had before.
        if(ninfo == null)
        {
            return;
        }
        // When the player's NeiliID is below the required id, for example 3 against 5, the badge
        // is shown. Its "val" child gets the required description, and the method returns before
        // the badge is hidden.
        if(PlayerMgr.Instance.Player.Profile.NeiliID < ninfo.id)
        {
            goDemand.SetActive(true);
            goDemand.transform.Find("val").GetComponent<Text>().text = ConfigHelper.GetNeiliDesc(ninfo.id);
            return;
        }

        goDemand.SetActive(false);
    }

    void ShowLockInfo()
    {
        this.txtName.gameObject.SetActive(false);
        this.txtTip.gameObject.SetActive(false);
        this.goWorking.SetActive(false);
        this.goDemand.SetActive(false);
    }

    void OnBtnClick()
    {
        OnBtnDown?.Invoke(sectionID, state);
    }

    public void SetRedPoint()
    {
        var flag = false;
        Dbase dParam = new Dbase();
        dParam.Add("id", sectionID);
        // The result of RedPointMgr's check 406 for this section id decides whether the badge is
        // visible.
        flag = RedPointMgr.Instance.Perform(406, dParam);
        // A missing red-point control only skips the badge. The check itself has already run.
        if (goRedP != null)
        {
            this.goRedP.gameObject.SetActive(flag);
        }
    }
}
