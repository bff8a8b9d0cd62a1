/*
 * Draws one item tile in the rank-up screens, with markers chosen by its ComposeState. The tile
 * shows either an owned item, found by token, or a bare config id. The token form reads the
 * player's stuff and shows the level, the equipped text, the star row and the state markers. The
 * id form shows only the icon, the frame, the stars and the plus marker. Frame clicks are passed
 * to the callback given with the token form.
 */
using System;
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

public class RankUpItemCtrl : MonoBehaviour

{
    private GameObject goBestQuality;
    private GameObject goYellowMark;
    private GameObject goGreenMark;
    private GameObject goGreenArrow;
    private GameObject goLock;
    private GameObject goPlus;
    private GameObject goRedPoint;
    private GameObject goEnhance;
    private GameObject goDesc;
    private GameObject goRank;

    /// <summary>
    /// state decides which marker shows. ShowInfo overwrites id with the stuff's id, so after a
    /// token SetData both token and id are set.
    /// </summary>
    public ComposeState state { get; private set; }
    public string token { get; private set; }
    public int id { get; private set; }
    private Image imgHead;
    private Button btnFrame;
    private GameObject goStar;

    private Action<RankUpItemCtrl> OnClickEvent;

    private void Awake()
    {
        var ctrl = GetComponent<UICtrlPair>();
        goBestQuality = ctrl.GetCtrl("goBestQuality");
        goYellowMark = ctrl.GetCtrl("goYellowMark");
        goGreenMark = ctrl.GetCtrl("goGreenMark");
        goGreenArrow = ctrl.GetCtrl("goGreenArrow");
        goLock = ctrl.GetCtrl("goLock");
        goPlus = ctrl.GetCtrl("goPlus");
        goRedPoint = ctrl.GetCtrl("goRedPoint");
        goEnhance = ctrl.GetCtrl("goEnhance");
        goDesc = ctrl.GetCtrl("goDesc");
        goRank = ctrl.GetCtrl("goRank");
        imgHead = ctrl.GetCtrlComponent<Image>("imgHead");
        btnFrame = ctrl.GetCtrlComponent<Button>("btnFrame");
        btnFrame.onClick.AddListener(OnBtnFrame);
    }

    /// <summary>
    /// A null token keeps the previous one, so a caller can change only the state or the callback.
    /// The callback is replaced on every call, including with null.
    /// </summary>
    public void SetData(string token, ComposeState state, Action<RankUpItemCtrl> clickevent = null)
    {
        if (token != null)
        {
            this.token = token;
        }

        this.state = state;
        OnClickEvent = clickevent;
        ShowInfo();
    }

    public void SetData(int id, ComposeState state)
    {
        this.id = id;
        this.state = state;
        ShowInfo_Tmp();
    }

    public void SetRedPoint(bool active = true)
    {
        goRedPoint.SetActive(active);
    }

    private void ShowInfo()
    {
        Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.GetStuff(token);
        // If there is no stuff or no compose entry, the tile keeps its previous display.
        if (stuff == null)
        {
            return;
        }

        ItemComposeInfo info = ConfigMgr.Instance.GetItemComposeInfo(stuff.id);
        if (info == null)
        {
            return;
        }

        id = stuff.id;
        imgHead.sprite = IconMgr.GetItem(stuff.stInfo.icon.ToString());
        btnFrame.image.sprite = IconMgr.GetComFrame(stuff.stInfo.rank.ToString());
        goEnhance.SetActive(false);
        if (stuff.Level > 0)
        {
            goEnhance.SetActive(true);
            goEnhance.GetComponentInChildren<Text>().text = stuff.Level.ToString();
        }

        goDesc.SetActive(false);
        if (stuff.Used)
        {
            goDesc.SetActive(true);
            goDesc.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("RANKUPITEMCTRL_103", "已装备");
        }

        goRank.SetActive(false);
        SetCompStar(stuff.stInfo);
        // Each marker is optional in the prefab, and a missing one is skipped. The best-quality
        // mark shows only for an unselected item whose compose entry has reward_item 0.
        if (goBestQuality)
        {
            goBestQuality.SetActive(info.reward_item == 0 && state == ComposeState.noSelect);
        }

        if (goYellowMark)
        {
            goYellowMark.SetActive(state == ComposeState.mainSelect);
        }

        if (goGreenMark)
        {
            goGreenMark.SetActive(state == ComposeState.matSelect);
        }

        if (goGreenArrow)
        {
            goGreenArrow.SetActive(state == ComposeState.matNoSelect);
        }

        if (goLock)
        {
            goLock.SetActive(state == ComposeState.locked);
        }

        if (goPlus)
        {
            goPlus.SetActive(state == ComposeState.plus);
        }
    }

    /// <summary>
    /// Unlike ShowInfo, this method throws when the item config is missing. It also uses goPlus
    /// without a null check, so the prefab must include it.
    /// </summary>
    private void ShowInfo_Tmp()
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
        if (info == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_147", "找不到物品配置信息{0}"), id));
        }

        imgHead.sprite = IconMgr.GetItem(info.icon.ToString());
        btnFrame.image.sprite = IconMgr.GetComFrame(info.rank.ToString());
        SetCompStar(info);
        goRank.SetActive(false);
        goDesc.SetActive(false);
        goEnhance.SetActive(false);
        goPlus.SetActive(state == ComposeState.plus);
    }

    /// <summary>
    /// The star control is loaded as a child on first use and then reused. It shows only for
    /// equipment, with the compose star count taken from the rank item config for the item's
    /// level_id; otherwise it is hidden.
    /// </summary>
    private void SetCompStar(ItemInfo info)
    {
        if (goStar == null)
        {
            goStar = DlgMgr.Instance.LoadDlg("Ctrl/ComposeStarCtrl", transform);
        }

        if (info != null && info.type == ItemTypeDefine.Equip)
        {
            var goStarM = goStar.GetComponent<ComposeStarCtrl>();
            RankItemInfo rankItemInfo = ConfigMgr.Instance.GetRankItemInfo(info.level_id);
            // If either lookup fails, the star control is still shown, with whatever data it held
            // before.
            if (goStarM != null && rankItemInfo != null)
            {
                goStarM.SetData(rankItemInfo.compose_star);
            }

            goStar.SetActive(true);
            return;
        }

        goStar.SetActive(false);
    }

    private void OnBtnFrame()
    {
        OnClickEvent?.Invoke(this);
    }
}
