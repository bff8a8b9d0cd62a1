/*
 * Confirmation dialog for raising the Neili value by one step. SetData reads the config rows for
 * the current and next value and fills in both level names, the cost item's icon and frame, and
 * the held/needed count; LoadTip then sets the title, tip and button label from the next row's
 * break type. The break button runs the caller's callback only when enough items are held, and
 * otherwise shows a message box. Awake must run before SetData because it resolves every control
 * the other methods write to. Clicking the cost icon opens an item info dialog for the same item.
 */
using Game.Config;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NeiliLevelUpConfirmDlg : MonoBehaviour
{
    private Text txtNow;
    private Text txtNext;
    private Text txtTitle;
    private Text txtTip;
    private Image imgIcon;
    private Image imgFrame;
    private Text txtCount;
    private Button btnBreakOut;
    private Button btnClose;

    /// <summary>
    /// Set by SetData and invoked only from the break button when the item count is sufficient; the
    /// dialog does not hide itself after invoking it.
    /// </summary>
    private Action OnBreakOut;

    /// <summary>
    /// Always curNeili + 1 once SetData has run; LoadTip and OnIconClick look up the config row for
    /// this value again instead of keeping the row fetched in SetData.
    /// </summary>
    private int nextNeili;

    private bool isItemShort;

    void Awake()
    {
        var tUICtrlPair = GetComponent<UICtrlPair>();

        txtNow = tUICtrlPair.GetCtrlComponent<Text>("txtNow");
        txtNext = tUICtrlPair.GetCtrlComponent<Text>("txtNext");

        imgIcon = tUICtrlPair.GetCtrlComponent<Image>("imgIcon");
        imgFrame = tUICtrlPair.GetCtrlComponent<Image>("imgFrame");
        txtCount = tUICtrlPair.GetCtrlComponent<Text>("txtCount");

        txtTitle = tUICtrlPair.GetCtrlComponent<Text>("txtTitle");
        txtTip = tUICtrlPair.GetCtrlComponent<Text>("txtTip");

        EventTriggerListener.Get(imgIcon.gameObject).onPointerClick.AddListener(OnIconClick);

        btnClose = tUICtrlPair.GetCtrlComponent<Button>("btnClose");
        // Closing only deactivates the object, so the stored callback, next value and shortage
        // flag stay as they were until the next SetData.
        btnClose.onClick.AddListener(() => gameObject.SetActive(false));

        btnBreakOut = tUICtrlPair.GetCtrlComponent<Button>("btnBreakOut");
        btnBreakOut.onClick.AddListener(OnBtnBreakOutClick);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 设置界面数据
    /// </summary>
    /// <param name="curNeili">当前突破点修为值</param>
    /// <param name="callback">回调：真正的突破操作入口</param>
    public void SetData(int curNeili, Action callback)
    {
        OnBreakOut = callback;

        nextNeili = curNeili + 1;

        // Both rows are used without a null check, so the config must contain entries for curNeili
        // and curNeili + 1.
        var tCurNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(curNeili);
        var tNextNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(nextNeili);


        // 名称
        if (tCurNeiliInfo.sub_level_name.Equals("0"))
        {
            // A sub-level name of "0" means only the level name is shown, and a progress name of
            // "0" drops the "·progress" suffix; for example level "A", sub "B", progress "C" gives
            // "AB·C".
            txtNow.text = tCurNeiliInfo.level_name;
        }
        else if (tCurNeiliInfo.sub_level_progress_name.Equals("0"))
        {
            txtNow.text = $"{tCurNeiliInfo.level_name}{tCurNeiliInfo.sub_level_name}";
        }
        else
        {
            txtNow.text = string.Format("{0}{1}·{2}", tCurNeiliInfo.level_name, tCurNeiliInfo.sub_level_name, tCurNeiliInfo.sub_level_progress_name);
        }

        // The next name has no check for a sub-level of "0", so it always shows at least the level
        // name joined with the sub-level name.
        if (tNextNeiliInfo.sub_level_progress_name.Equals("0"))
        {
            txtNext.text = $"{tNextNeiliInfo.level_name}{tNextNeiliInfo.sub_level_name}";
        }
        else
        {
            txtNext.text = string.Format("{0}{1}·{2}", tNextNeiliInfo.level_name, tNextNeiliInfo.sub_level_name, tNextNeiliInfo.sub_level_progress_name);
        }

        // 消耗道具
        var itemInfo = ConfigMgr.Instance.GetItemInfo(tNextNeiliInfo.item_id);

        // Icon and frame sprites are looked up by the item's icon and rank values converted to
        // strings.
        imgIcon.sprite = IconMgr.GetItem(itemInfo.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(itemInfo.rank.ToString());

        // 持有数量
        var iCount = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(tNextNeiliInfo.item_id, true);
        var iNeedCount = tNextNeiliInfo.item_num;

        // Example: holding 3 of 5 needed sets isItemShort and shows "<color=red>3</color> / 5",
        // while holding 5 of 5 is not short; the flag lets the click handler decide without
        // querying the inventory again.
        isItemShort = iNeedCount > iCount;

        if (iNeedCount > iCount)
        {
            txtCount.text = string.Format("<color=red>{0}</color> / {1}", iCount, iNeedCount);
        }
        else
        {
            txtCount.text = string.Format("{0} / {1}", iCount, iNeedCount);
        }

        // Tip
        LoadTip();
    }

    private void LoadTip()
    {
        var tNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(nextNeili);

        // Break types other than big and small leave the title, tip and button label with whatever
        // text they had before.
        if (tNeiliInfo.break_type == NeiliBreakType.big) // 升阶
        {
            txtTitle.text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_1", "阶位提升");
            txtTip.text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_2", "升阶可刷新金币商店、银币商店\n并重置冥想、药物服用、银币商店进货次数");
            btnBreakOut.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_3", "升  阶");
        }
        else if (tNeiliInfo.break_type == NeiliBreakType.small) // 升段
        {
            txtTitle.text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_5", "段位提升");
            txtTip.text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_6", "升段可刷新银币商店");
            btnBreakOut.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("NeiliLevelUpConfirmDlg_7", "升  段");
        }
    }

    private void OnBtnBreakOutClick()
    {
        // The second test reads the Text component's own color, not the rich-text red tag written
        // into the string by SetData.
        if (isItemShort || Color.red == txtCount.color)
        {
            MsgBoxMgr.Instance.ShowOKMessage("", LanguageMgr.Instance.GetText("NEILILEVELUPCONFIRMDLG_80", "突破所需物品数量不足！"), null);
            return;
        }

        OnBreakOut?.Invoke();
    }

    private void OnIconClick(PointerEventData data)
    {
        var tGo = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        DlgItemInfo dlg = tGo.GetComponent<DlgItemInfo>();

        if (dlg != null)
        {
            var tNextNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(nextNeili);

            // Shows info for the cost item of the next Neili value, the same item whose icon was
            // clicked.
            dlg.SetData_Info(tNextNeiliInfo.item_id, string.Empty);
        }
    }
}
