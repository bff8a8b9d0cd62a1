/*
 * Draws one hero portrait cell, which works in two modes. In instance mode, SetData or SetData_Ins
 * looks up one of the player's heroes by token. In template mode, SetHero_Tmp or SetNpc_Tmp draws
 * a hero or NPC straight from config by id. Each setter installs its own click callback and clears
 * the other one, so a click reports either (token, id) or (id, cell). SetState switches the
 * overlay markers independently of the data.
 */
using Swift;
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;

public class HeroItemCtrl : MonoBehaviour
{
    Image imgHead;
    Image imgCamp;
    Button btnFrame;
    Text txtLevel;
    GameObject lockOb;
    GameObject selGreenOb;
    GameObject selYellowOb;
    GameObject upArrowOb;
    GameObject plusSignOb;
    GameObject rankMaxOb;
    GameObject highlightOb;
    GameObject redpointOb;
    GameObject chiefOb;

    /// <summary>
    /// Config id of the hero or NPC. RefreshData takes it from the player's hero; the template
    /// setters pass it in.
    /// </summary>
    public int id;
    /// <summary>
    /// Stays empty in template mode, which is what OnClickEvent would receive.
    /// </summary>
    string token;
    public int Camp;
    public string heroToken
    {
        get { return token; }
    }
    public Hero Hero;
    public HeroItemState State;

    /// <summary>
    /// Click callback for instance mode; it gets the hero token and the config id.
    /// </summary>
    public Action<string, int> OnClickEvent;
    /// <summary>
    /// Click callback for template mode; it gets the config id and this cell.
    /// </summary>
    public Action<int, HeroItemCtrl> OnClickEvent_Tmp;

    void Awake()
    {
        var ui = GetComponent<UICtrlPair>();
        imgHead = ui.GetCtrlComponent<Image>("head");
        imgCamp = ui.GetCtrlComponent<Image>("camp");
        btnFrame = ui.GetCtrlComponent<Button>("frame");
        txtLevel = ui.GetCtrlComponent<Text>("level");

        lockOb = ui.GetCtrl("Lock");
        selGreenOb = ui.GetCtrl("SelGreen");
        selYellowOb = ui.GetCtrl("SelYellow");
        upArrowOb = ui.GetCtrl("UpArrow");
        plusSignOb = ui.GetCtrl("PlusSign");
        rankMaxOb = ui.GetCtrl("RankMax");
        highlightOb = ui.GetCtrl("Highlight");
        redpointOb = ui.GetCtrl("redpoint");
        chiefOb = ui.GetCtrl("Chief");

        btnFrame.onClick.AddListener(OnBtnFrameClick);
    }

    public void SetRaycastTarget(bool enable)
    {
        // Turns hit-testing on or off for the frame image, so the cell can stop catching pointer
        // events.
        btnFrame.image.raycastTarget = enable;
    }

    /// <summary>
    /// Each overlay is active only when it matches the state, so at most one of them shows; a state
    /// matching none of the nine hides them all. The red point is optional in the prefab, so it is
    /// checked for null.
    /// </summary>
    public void SetState(HeroItemState state)
    {
        State = state;
        lockOb.SetActive(state == HeroItemState.Locked);
        selGreenOb.SetActive(state == HeroItemState.SelGreen);
        selYellowOb.SetActive(state == HeroItemState.SelYellow);
        upArrowOb.SetActive(state == HeroItemState.UpArrow);
        plusSignOb.SetActive(state == HeroItemState.PlusSign);
        rankMaxOb.SetActive(state == HeroItemState.RankMax);
        highlightOb.SetActive(state == HeroItemState.Highlight);
        if (redpointOb != null) redpointOb.SetActive(state == HeroItemState.RedPoint);
        chiefOb.SetActive(state == HeroItemState.Chief);
    }

    /// <summary>
    /// A null hero is stored, but the display and the callbacks are left as they were.
    /// </summary>
    public void SetData(Hero hero, Action<string, int> clickevent = null)
    {
        Hero = hero;

        if (hero != null)
        {
            this.SetData_Ins(hero.Token, clickevent);
        }

    }

    public void SetData_Ins(string ins_token, Action<string, int> clickevent = null)
    {
        this.token = ins_token;

        OnClickEvent = clickevent;
        // Clearing the template callback means only the instance callback fires on click.
        OnClickEvent_Tmp = null;

        RefreshData();
    }

    /// <summary>
    /// Draws from the hero config for tmp_id with no player data. The level text is blanked.
    /// </summary>
    public void SetHero_Tmp(int tmp_id, int level, Action<int, HeroItemCtrl> clickevent = null)
    {
        token = String.Empty;
        id = tmp_id;

        OnClickEvent = null;
        OnClickEvent_Tmp = clickevent;

        ShowHeroInfo();
        txtLevel.text = string.Empty;
    }

    /// <summary>
    /// Sets the camp icon, the frame and the head straight from the numbers given, without any
    /// config lookup. id, token and the callbacks stay unchanged.
    /// </summary>
    public void ShowHero_Tmp(int camp, int rank, int icon)
    {
        this.Camp = camp;
        this.imgCamp.gameObject.SetActive(true);
        this.imgCamp.sprite = IconMgr.GetCamp(this.Camp.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(rank.ToString());
        this.txtLevel.gameObject.SetActive(false);
        this.imgHead.sprite = IconMgr.GetHero(icon.ToString());
    }

    public void SetNpc_Tmp(int tmp_id, Action<int, HeroItemCtrl> clickevent = null)
    {
        token = String.Empty;
        id = tmp_id;

        OnClickEvent = null;
        OnClickEvent_Tmp = clickevent;

        ShowNpcInfo();
    }

    /// <summary>
    /// Looks up the token among the player's heroes and throws if it is missing; otherwise it syncs
    /// Hero and id from the result before redrawing.
    /// </summary>
    public void RefreshData()
    {
        Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);
        if (hero == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("HEROITEMCTRL_141", "找不到该英雄{0}"), token));
        }
        Hero = hero;
        id = hero.id;

        ShowHeroInfo();
        txtLevel.text = string.Empty;
    }

    void ShowHeroInfo()
    {
        // A missing config entry throws instead of leaving a half-drawn cell.
        HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(id);
        if (heroInfo == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("HEROITEMCTRL_152", "找不到英雄配置信息{0}"), id));
        }

        imgHead.sprite = IconMgr.GetHero(heroInfo.icon.ToString());

        // Hero id 1 takes a common frame with no camp icon, and Camp is left as it was.
        if (id == 1)
        {
            imgCamp.gameObject.SetActive(false);
            btnFrame.image.sprite = IconMgr.GetComFrame(heroInfo.rank.ToString());
            return;
        }

        //阵营图标
        Camp = heroInfo.camp;
        imgCamp.gameObject.SetActive(true);
        imgCamp.sprite = IconMgr.GetCamp(Camp.ToString());

        //武将边框
        btnFrame.image.sprite = IconMgr.GetHeroFrame(heroInfo.rank.ToString());
    }

    void ShowNpcInfo()
    {
        // An NPC never shows a camp icon and always uses the common frame for its rank.
        NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(id);
        if (npcInfo == null)
        {
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("HEROITEMCTRL_172", "找不到怪物配置信息{0}"), id));
        }
        imgCamp.gameObject.SetActive(false);

        imgHead.sprite = IconMgr.GetNpc(npcInfo.icon.ToString());

        btnFrame.image.sprite = IconMgr.GetComFrame(npcInfo.rank.ToString());
        txtLevel.text = string.Empty;
    }

    void OnBtnFrameClick()
    {
        // Each template setter clears one callback and SetData_Ins clears the other, so after any
        // setter at most one of these calls fires.
        OnClickEvent?.Invoke(token, id);
        OnClickEvent_Tmp?.Invoke(id, this);
    }
}
