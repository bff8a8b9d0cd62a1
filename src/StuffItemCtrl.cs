/*
 * Draws an item slot, either from a player-owned item or from a config template, and passes itself
 * to a click callback. SetData_Ins stores a token, and ShowInfo_Ins reads the live item from the
 * player's StuffMgr, so RefreshData can redraw after the item changes. SetData_Tmp stores a config
 * id, and ShowInfo_Tmp draws from ItemInfo with a count and level given by the caller. Both paths
 * draw the head, frame, count badge, enhance level, rank badge, refine stars and time label.
 * Callers read stuffID, stuffToken and level back from the instance passed to OnClickEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Game.Config;
using Swift;

public class StuffItemCtrl : MonoBehaviour
{
    private Image imgHead;						//装备头像
    private Button btnFrame;						//边框，同时用作按钮
    private GameObject goCount;					//数量显示节点
    private GameObject goStars;					//星级显示节点
    private GameObject goItemLight;				//升星显示
    private GameObject goItemDark;				//祭炼显示
    private GameObject goEnhance;					//升星显示
    private GameObject goRank;					//进阶显示
    /// <summary>
    /// Created lazily by SetCompStar on first use and reused afterwards.
    /// </summary>
    private GameObject goCompStars;               //物品拥有的精炼上限(星级)
    private Transform tfStar;                     //精炼上限(星级)
    private Text txtCount;
    private Text txtLevel;
    private Text txtRank;
    private Image imgSelected;
    private Image imgRedPoint;
    private Text txtTime;

    private int id;                             //物品id
    private string token;

    /// <summary>
    /// Display switches set by the setters and read while drawing.
    /// </summary>
    private bool canShowCount;
    private bool canShowStars;
    private bool canShowRank;
    
    public System.Action<StuffItemCtrl> OnClickEvent;             //回调

    public int stuffID { get { return id; } }

    public string stuffToken { get { return token; } }

    /// <summary>
    /// Taken from the owned item's Level, or from the level passed to SetData_Tmp.
    /// </summary>
    public int level { get; private set; }

    public bool IsSelected
    {
        get
        {
            // Reports false when the prefab has no selection image.
            return imgSelected != null && imgSelected.gameObject.activeSelf;
        }
    }

    private void Awake()
	{
        UICtrlPair ctrls = GetComponent<UICtrlPair>();

        imgHead = ctrls.GetCtrlComponent<Image>("head");
        btnFrame = ctrls.GetCtrlComponent<Button>("frame");
        btnFrame.onClick.AddListener(OnBtnFrameClick);

        goCount = ctrls.GetCtrl("count");
        // The count text must be a child named "Text" under the count node.
        txtCount = goCount.transform.Find("Text").GetComponent<Text>();

        goStars = ctrls.GetCtrl("stars");
        
        goItemLight = ctrls.GetCtrl("itemlight");
        goItemDark = ctrls.GetCtrl("itemdark");

        goEnhance = ctrls.GetCtrl("enhance");

        goRank = ctrls.GetCtrl("goRank");

        tfStar = ctrls.GetCtrlComponent<Transform>("tfStar");
        // Optional controls are null-checked because not every prefab carries them.
        if(tfStar != null) tfStar.gameObject.SetActive(false);

        imgSelected = ctrls.GetCtrlComponent<Image>("select");
        // The selection and red dot start hidden, so a new slot shows neither until it is told to.
        imgSelected?.gameObject.SetActive(false);      //手动设置，防止遗忘
        imgRedPoint = ctrls.GetCtrlComponent<Image>("red");
        imgRedPoint?.gameObject.SetActive(false);

        txtLevel = ctrls.GetCtrlComponent<Text>("level");
        txtTime = ctrls.GetCtrlComponent<Text>("txtTime");

        if(goRank != null)
        {
            txtRank = goRank.GetComponentInChildren<Text>();
        }
	}

    void Start()
    {
    }

    void Update()
    {

    }

    public void SetRaycastTarget(bool enable)
    {
        btnFrame.image.raycastTarget = enable;
    }

    public void SetData_Ins(string ins_token, Action<StuffItemCtrl> clickevent = null, bool showCount = true, bool showStars = true, bool showRank = false)
    {
        token = ins_token;

        OnClickEvent = clickevent;

        canShowCount = showCount;
        canShowStars = showStars;

        canShowRank = false;

        ShowInfo_Ins();
    }

    public void RefreshData()
    {
        // Re-reads the item by the stored token, so it only has an effect after SetData_Ins.
        ShowInfo_Ins();
    }

    public void SetSelect(bool val)
    {
        if (imgSelected != null)
        {
            imgSelected.gameObject.SetActive(val);
        }
    }

    public void SetRedPoint(bool val)
    {
        if (imgRedPoint != null)
        {
            imgRedPoint.gameObject.SetActive(val);
        }
    }

    private void ShowInfo_Ins()
    {
        Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.Query(token) as Stuff;
        // An unknown token leaves the slot as it was, including the id and level from earlier
        // data.
        if (stuff == null)
            return;
        id = stuff.id;
        level = stuff.Level;

        ////设置头像
        imgHead.sprite = IconMgr.GetItem(stuff.stInfo.icon.ToString()); 

        //设置边框
        btnFrame.image.sprite = IconMgr.GetComFrame(stuff.stInfo.rank.ToString());

        //设置数量显示 ， 根据需求决定该物品是否显示数量
        if (canShowCount && stuff.Count > 1)
        {
            // A single item shows no badge: a count of 1 hides it, and a count of 3 shows "3"; it
            // is also hidden when showCount was false.
            goCount.SetActive(true);
            txtCount.text = stuff.Count.ToString();
        }
        else
        {
            goCount.SetActive(false);
        }

        //设置星级显示, 根据需求决定该物品是否显示
        //设置由强化等级显示
        if (canShowStars && stuff.Level> 0)
        {
            // The enhance level appears only for a positive Level when showStars was true; level 0
            // hides it.
            goEnhance.SetActive(true);
            txtLevel.text = stuff.Level.ToString();
        }
        else
        {
            goEnhance.SetActive(false);
        }
        //设置进阶显示, 根据需求决定该物品是否显示
        if (goRank != null && canShowRank && stuff.stInfo.level_id > 0)
        {
            goRank.SetActive(true);
            txtRank.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_143", "{0}阶"), stuff.stInfo.level_id);
        }
        else
        {
            goRank?.SetActive(false);
        }
      
        //这边根据装备信息展示其精炼品级
        SetCompStar(stuff.stInfo);

        //这边根据装备item信息
        if (stuff.stInfo.type == ItemTypeDefine.TimeItem && txtTime != null)
        {
            // Time-limited items show a localized label built from sub_type; relation 99 selects a
            // different text key.
            txtTime.gameObject.SetActive(true);
            if(stuff.stInfo.relation == 99)
            {
                txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_2", ""), stuff.stInfo.sub_type);

            }
            else
            {
                txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_1", ""), stuff.stInfo.sub_type);

            }
        }
        else
        {
            txtTime?.gameObject.SetActive(false);
        }
        
    }

    public void SetData_Tmp(int tmp_id, int count = 1, Action<StuffItemCtrl> clickevent = null, bool showRank = false, int level = 0)
    {
        // Clears any token from earlier owned-item data, so stuffToken reads empty for a template
        // slot.
        token = string.Empty;
        id = tmp_id;
        this.level = level;

        OnClickEvent = clickevent;

        canShowRank = false;  //目前不显示阶数

        ShowInfo_Tmp(count, level);
    }

    private void ShowInfo_Tmp(int count, int level = 0)
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
        if (info == null)
        {
            // A missing config id throws instead of leaving a blank slot.
            throw new Exception(string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_147", "找不到物品配置信息{0}"), id));
        }

        //设置头像
        imgHead.sprite = IconMgr.GetItem(info.icon.ToString());

        //设置边框 
        btnFrame.image.sprite = IconMgr.GetComFrame(info.rank.ToString());

        //设置数量 ，  数量大于1，显示数量
        if (count > 1)
        {
            // The rule matches owned items but uses the caller's count: the badge appears only
            // above 1.
            txtCount.text = count.ToString();
            goCount.SetActive(true);
        }
        else
        {
            goCount.SetActive(false);
        }

        //设置强化显示, 根据需求决定该物品是否显示, 等级大于0时候展示
        if (level != 0)
        {
            // Unlike owned items, any non-zero level shows here, negative values included, and no
            // showStars switch applies.
            goEnhance.SetActive(true);
            txtLevel.text = level.ToString();
        }
        else
        {
            goEnhance.SetActive(false);
        }

        //设置进阶显示, 根据需求决定该物品是否显示
        if (goRank != null && canShowRank && info.level_id > 0)
        {
            goRank.SetActive(true);
            txtRank.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_143", "{0}阶"), info.level_id);
        }
        else
        {
            goRank?.SetActive(false);
        }
        SetCompStar(info);
        //这边根据装备item信息
        if (info.type == ItemTypeDefine.TimeItem && txtTime != null)
        {
            txtTime.gameObject.SetActive(true);
            if (info.relation == 99)
            {
                txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_2", ""), info.sub_type);

            }
            else
            {
                txtTime.text = string.Format(LanguageMgr.Instance.GetText("STUFFITEMCTRL_1", ""), info.sub_type);

            }
        }
        else
        {
            txtTime?.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 针对装备类型加载该装备精炼星star展示处理
    /// </summary>
    /// <param name="info"></param>
    private void SetCompStar(ItemInfo info)
    {
        if(goCompStars == null)
        {
            // Loaded once under this slot and kept in goCompStars, so later calls only update and
            // toggle it.
            goCompStars = DlgMgr.Instance.LoadDlg("Ctrl/ComposeStarCtrl", transform);
        }
        if (null != info && info.type == ItemTypeDefine.Equip)
        {
            ComposeStarCtrl starCtrl = goCompStars.GetComponent<ComposeStarCtrl>();
            // Stars come from the rank config row for the item's level_id. If that row or the
            // ComposeStarCtrl is missing, the object is still shown, just without new star data.
            RankItemInfo rankItemInfo = ConfigMgr.Instance.GetRankItemInfo(info.level_id);
            if (starCtrl != null && rankItemInfo != null)
            {
                starCtrl.SetData(rankItemInfo.compose_star);
            }
            goCompStars.SetActive(true);
        } 
        else
        {
            goCompStars.SetActive(false);
        }
    }

    private void OnBtnFrameClick()
    {
        // Passes this control, so the handler can read stuffID, stuffToken and level.
        OnClickEvent?.Invoke(this);
    }
}
