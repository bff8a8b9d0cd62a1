/*
 * Equipment rank-up screen. It lists the player's composable equipment filtered by a sub-type
 * toggle. The player picks one main item, then selects cost_num − 1 other copies with the same id
 * as material, and the selection is sent to the server. The state is held in subtype, mainStuff
 * and matStuffs. Click handlers change that state, then call RefreshState to redraw the selection
 * or RefreshPanel to also rebuild and re-sort the list. The grid calls OnItemUpdate for each cell,
 * and each cell's look is derived from mainStuff and matStuffs. After a single or batch compose
 * finishes, LoadPanel(null) clears the selection and reloads everything.
 */
using DraroTia;
using Game.Config;
using Swift.Lib;
using Swift.Server;
using DraroTia.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ItemRankUpDlg : MonoBehaviour
{
    private GameObject goMainTip;
    private GameObject goMatTip;
    private Transform tfAllContent;
    private Transform tfMainStuff;
    private Transform tfMatContent;

    private Button btnCompose;
    private Button btnBatchCompose;

    private Button btnBack;
    private Button btnInfo;

    private Toggle tgAll;
    private Toggle tgHj;
    private Toggle tgYf;
    private Toggle tgKz;
    private Toggle tgXz;
    private Toggle tgMfs;
    private Toggle tgWq;
    private Toggle tgYd;
    private Toggle tgJz;

    private Text txtName;

    /// <summary>
    /// Backing list for the grid: grid index i shows lstStuff[i]. It is rebuilt and re-sorted only
    /// by LoadMatPanel.
    /// </summary>
    private List<Stuff> lstStuff = new List<Stuff>();
    /// <summary>
    /// Selected material copies of mainStuff. OnEquipClick adds to it only while Count &lt;
    /// cost_num − 1.
    /// </summary>
    private List<Stuff> matStuffs = new List<Stuff>();

    /// <summary>
    /// Sub-type filter set by the toggles; 0 means no filtering.
    /// </summary>
    private int subtype;
    /// <summary>
    /// Id of the main item at send time. It is kept apart from mainStuff so the success dialog
    /// shows the sent item even if the selection changes before the reply.
    /// </summary>
    private int oldID;

    private Stuff mainStuff = null;

    private Action closeEvent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        goMainTip = pair.GetCtrl("goMainTip");
        goMatTip = pair.GetCtrl("goMatTip");
        tfAllContent = pair.GetCtrlComponent<Transform>("tfAllContent");
        tfMainStuff = pair.GetCtrlComponent<Transform>("tfMainStuff");
        tfMatContent = pair.GetCtrlComponent<Transform>("tfMatContent");

        btnCompose = pair.GetCtrlComponent<Button>("btnCompose");
        btnBatchCompose = pair.GetCtrlComponent<Button>("btnBatchCompose");

        btnBack = pair.GetCtrlComponent<Button>("btnBack");
        btnInfo = pair.GetCtrlComponent<Button>("btnInfo");

        txtName = pair.GetCtrlComponent<Text>("txtName");

        tgAll = pair.GetCtrlComponent<Toggle>("tgAll");
        tgHj = pair.GetCtrlComponent<Toggle>("tgHj");
        tgYf = pair.GetCtrlComponent<Toggle>("tgYf");
        tgKz = pair.GetCtrlComponent<Toggle>("tgKz");
        tgXz = pair.GetCtrlComponent<Toggle>("tgXz");
        tgMfs = pair.GetCtrlComponent<Toggle>("tgMfs");
        tgWq = pair.GetCtrlComponent<Toggle>("tgWq");
        tgYd = pair.GetCtrlComponent<Toggle>("tgYd");
        tgJz = pair.GetCtrlComponent<Toggle>("tgJz");

        btnCompose.onClick.AddListener(OnBtnCompose);
        btnBatchCompose.onClick.AddListener(OnBatchCompose);

        btnBack.onClick.AddListener(() => { closeEvent?.Invoke(); gameObject.SetActive(false); });

        btnInfo.onClick.AddListener(() =>
        {
            RuleDlg ruleDlg = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle).GetComponent<RuleDlg>();
            ruleDlg.SetData(8);
        });


        // These handlers run on both on and off. Only turning a toggle on changes subtype, but
        // either event clears the main selection and rebuilds the list.
        tgAll.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 0; }; mainStuff = null; RefreshPanel(); });
        tgHj.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 7; }; mainStuff = null; RefreshPanel(); });
        tgYf.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 2; }; mainStuff = null; RefreshPanel(); });
        tgXz.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 4; }; mainStuff = null; RefreshPanel(); });
        tgMfs.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 5; }; mainStuff = null; RefreshPanel(); });
        tgWq.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 1; }; mainStuff = null; RefreshPanel(); });
        tgYd.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 8; }; mainStuff = null; RefreshPanel(); });
        tgJz.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 3; }; mainStuff = null; RefreshPanel(); });
        tgKz.onValueChanged.AddListener((isOn) => { if (isOn) { subtype = 6; }; mainStuff = null; RefreshPanel(); });
        SetFuncActive();
        RedPointMgr.Instance.Register("ItemRankUpDlg", this.transform);
    }

    /// <summary>
    /// 设置未解锁的装备进阶界面
    /// </summary>
    private void SetFuncActive()
    {
        // The batch button stays locked until function 30901 unlocks. The registered callback then
        // unlocks it and updates red point 3091.
        DlgHelper.LockBtn(btnBatchCompose);
        SystemUnlockMgr.Instance.RegisterFunc(30901, () =>
        {
            DlgHelper.UnlockBtn(btnBatchCompose);
            RedPointMgr.Instance.Perform(3091, (Dbase)null);
        });
    }

    /// <summary>
    /// 装备进阶界面展开接口
    /// </summary>
    /// <param name="token">将要进阶的道具的Token值</param>
    public void SetData(string token = null,Action closeEvent = null)
    {
        // Setting isOn fires tgAll's handler only if it was off: subtype becomes 0 and the panel
        // refreshes. After that, LoadPanel applies the token.
        tgAll.isOn = true;
        this.closeEvent = closeEvent;
        LoadPanel(token);
    }

    /// <summary>
    /// A null or unknown token leaves no main item, so the panel opens with nothing selected.
    /// </summary>
    private void LoadPanel(string token)
    {
        Stuff stuff = null;
        if (token != null)
        {
            stuff = PlayerMgr.Instance.Player.StuffMgr.GetStuff(token);
        }
        mainStuff = stuff;
        matStuffs.Clear();
        RefreshPanel();
    }

    private void RefreshPanel()
    {
        // Without a main item, any materials left over are dropped, so matStuffs never outlives
        // its main item.
        if(mainStuff == null)
        {
            matStuffs.Clear();
        }
        LoadEquipPanel();
        LoadMatPanel();
        RefreshComposeBtn();
    }

    /// <summary>
    /// Lighter than RefreshPanel: the list order and canCompose flags stay as the last LoadMatPanel
    /// left them; only the top panel, the cells and the button are redrawn.
    /// </summary>
    private void RefreshState()
    {
        if (mainStuff == null)
        {
            matStuffs.Clear();
        }
        LoadEquipPanel();
        tfAllContent.GetComponent<InfinityGridCtrl>().RefreshAllItem();
        RefreshComposeBtn();
    }

    /// <summary>
    /// Resets the top panel to the "pick a main item" tip. It then exits early when there is no
    /// main item or no compose entry for it.
    /// </summary>
    private void LoadEquipPanel()
    {
        GameObjectUtil.ClearChildren(tfMainStuff);
        GameObjectUtil.ClearChildren(tfMatContent);
        txtName.text = "";
        goMainTip.SetActive(true);
        goMatTip.SetActive(false);
        if (mainStuff == null)
        {
            return;
        }
        ItemComposeInfo itemComposeInfo = ConfigMgr.Instance.GetItemComposeInfo(mainStuff.id);
        if (itemComposeInfo == null)
        {
            return;
        }

        GameObject goItem = DlgMgr.Instance.LoadDlg("Ctrl/ItemRankUp", tfMainStuff);
        RankUpItemCtrl ctrl = goItem.GetComponent<RankUpItemCtrl>();
        ctrl.SetData(mainStuff.Token, ComposeState.noSelect, OnItemClick);
        goItem.GetComponent<Transform>().localScale = new Vector3(1.3f, 1.3f, 1.3f);
        // Draws cost_num − 1 material slots. Selected materials fill the first slots and the rest
        // show plus placeholders for mainStuff.id. For example, cost_num 4 with one material
        // selected gives one filled slot and two plus slots.
        for (int i = 0; i < itemComposeInfo.cost_num - 1; i++)
        {
            GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/ItemRankUp", tfMatContent);
            ctrl = go.GetComponent<RankUpItemCtrl>();
            if (i < matStuffs.Count)
            {
                ctrl.SetData(matStuffs[i].Token, ComposeState.noSelect, OnItemClick);
                continue;
            }
            ctrl.SetData(mainStuff.id, ComposeState.plus);
        }

        RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(mainStuff.stInfo.rank);

        // The rank entry supplies the hex colour; the "#" is added in the format string.
        txtName.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, mainStuff.stInfo.name);

        goMainTip.SetActive(false);
        goMatTip.SetActive(true);
    }

    /// <summary>
    /// Collects equipment that allows composing and matches the filter. It counts copies per item
    /// id so each item's canCompose flag reflects how many copies are listed, then sorts before
    /// handing the count to the grid.
    /// </summary>
    private void LoadMatPanel()
    {
        lstStuff.Clear();
        Dictionary<int, int> dicMatStufs = new Dictionary<int, int>();
        foreach (Stuff stuff in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if (stuff.stInfo.type != ItemTypeDefine.Equip || stuff.stInfo.compose == 0)
            {
                continue;
            }
            if (subtype != 0 && stuff.stInfo.sub_type != subtype)
            {
                continue;
            }

            if (dicMatStufs.ContainsKey(stuff.id))
            {
                dicMatStufs[stuff.id]++;
            }
            else
            {
                dicMatStufs.Add(stuff.id, 1);
            }
            lstStuff.Add(stuff);
        }

        foreach(Stuff item in lstStuff)
        {
            item.canCompose = bnCommonHelper.CheckStuffCanCompose(PlayerMgr.Instance.Player, item.Token, dicMatStufs);
        }

        // The sort reads canCompose, so the flags must be set before this call.
        lstStuff.Sort(Sort);

        tfAllContent.GetComponent<InfinityGridCtrl>().SetData(lstStuff.Count, OnItemUpdate);
    }

    private void OnItemUpdate(int index, Transform trans)
    {
        Stuff mStuff = lstStuff[index];
        RankUpItemCtrl equipCtrl = trans.GetComponent<RankUpItemCtrl>();
        RefreshItemState(mStuff, equipCtrl);
    }

    /// <summary>
    /// With no main item, every cell is selectable and shows a red point when composable. With a
    /// main item, the main item itself, other items with the same id and already chosen materials
    /// each get their own state. Items with another id are locked and have no click handler.
    /// </summary>
    private void RefreshItemState(Stuff item, RankUpItemCtrl ctrl)
    {
        if (item == null || ctrl == null)
        {
            return;
        }

        if(mainStuff == null)
        {
            ctrl.SetData(item.Token, ComposeState.noSelect, OnEquipClick);
            // Unlike LoadMatPanel, this check gets no copy counts and runs again every time a cell
            // is redrawn.
            if (bnCommonHelper.CheckStuffCanCompose(PlayerMgr.Instance.Player, item.Token))
            {
                ctrl.SetRedPoint(true);
            }
            else
            {
                ctrl.SetRedPoint(false);
            }
        }
        else
        {
            ctrl.SetRedPoint(false);
            if(item == mainStuff)
            {
                ctrl.SetData(item.Token, ComposeState.mainSelect, OnEquipClick);
                return;
            }
            if (item.id != mainStuff.id)
            {
                ctrl.SetData(item.Token, ComposeState.locked);
                return;
            }
            if (matStuffs.IndexOf(item) < 0)
            {
                ctrl.SetData(item.Token, ComposeState.matNoSelect, OnEquipClick);
                return;
            }
            ctrl.SetData(item.Token, ComposeState.matSelect, OnEquipClick);
        }
    }

    /// <summary>
    /// The button is enabled and highlighted only when exactly cost_num − 1 materials are chosen.
    /// In every other case, including a missing compose entry, it follows the disabled path or is
    /// left unchanged.
    /// </summary>
    private void RefreshComposeBtn()
    {
        if (mainStuff != null)
        {
            Game.Config.ItemComposeInfo info = ConfigMgr.Instance.GetItemComposeInfo(mainStuff.id);
            if (info == null)
            {
                return;
            }
            if (matStuffs.Count == info.cost_num - 1)
            {
                DlgHelper.ChangeColor(btnCompose.GetComponentInChildren<Text>(), "FFF773");
                btnCompose.interactable = true;
                return;
            }
        }

        DlgHelper.ChangeColor(btnCompose.GetComponentInChildren<Text>(), "FFFFFF");
        btnCompose.interactable = false;
    }

    /// <summary>
    /// Order of comparison: composable items first, then higher reward_item, then higher sort
    /// value, then lower id, then used items first. If either compose entry is missing, the pair
    /// counts as equal.
    /// </summary>
    private int Sort(Stuff a, Stuff b)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        int num = 0;

        num = (b.canCompose).CompareTo(a.canCompose);
        if (num == 0)
        {
            //合成品质优先
            Game.Config.ItemComposeInfo aInfo = Game.Config.ConfigMgr.Instance.GetItemComposeInfo(a.id);
            Game.Config.ItemComposeInfo bInfo = Game.Config.ConfigMgr.Instance.GetItemComposeInfo(b.id);
            if (aInfo == null || bInfo == null)
            {
                return 0;
            }

            num = bInfo.reward_item.CompareTo(aInfo.reward_item);
        }
        if (num == 0)
        {
            num = b.stInfo.sort.CompareTo(a.stInfo.sort);
        }
        if (num == 0)
        {
            num = a.id.CompareTo(b.id);
        }
        if (num == 0)
        {
            //优先已使用
            num = b.Used.CompareTo(a.Used);
        }
        return num;
    }

    /// <summary>
    /// Handles clicks on the top panel slots. Clicking the main slot clears it, which also drops
    /// all materials through RefreshState. Clicking a filled material slot deselects that material.
    /// Plus slots are given no handler.
    /// </summary>
    private void OnItemClick(RankUpItemCtrl ctrl)
    {
        string token = ctrl.token;
        Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.GetStuff(token);
        if (stuff == null)
        {
            return;
        }
        if (mainStuff == stuff)
        {
            mainStuff = null;
            RefreshState();
            return;
        }
        if (matStuffs.IndexOf(stuff) < 0)
        {
            return;
        }
        matStuffs.Remove(stuff);
        RefreshState();
    }

    /// <summary>
    /// Handles clicks in the list. With no main item, the clicked item becomes main only if it
    /// allows composing and has a reward. With a main item, the click toggles either the main item
    /// or a material copy with the same id. A new material is added only while free slots remain;
    /// for example, with cost_num 3 and two materials already chosen, the click is ignored.
    /// </summary>
    private void OnEquipClick(RankUpItemCtrl ctrl)
    {
        string token = ctrl.token;
        Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.GetStuff(token);
        if (stuff == null)
        {
            return;
        }
        ItemComposeInfo itemComposeInfo = ConfigMgr.Instance.GetItemComposeInfo(stuff.id);
        if (itemComposeInfo == null)
        {
            return;
        }
        if (mainStuff == null)
        {
            if(stuff.stInfo.compose == 0 || itemComposeInfo.reward_item == 0)
            {
                return;
            }
            mainStuff = stuff;
            matStuffs.Clear();
        }
        else
        {
            if (stuff.id != mainStuff.id)
            {
                return;
            }
            if (stuff == mainStuff)
            {
                mainStuff = null;
            }
            else if (matStuffs.IndexOf(stuff) >= 0)
            {
                matStuffs.Remove(stuff);
            }
            else if(matStuffs.Count < itemComposeInfo.cost_num - 1)
            {
                matStuffs.Add(stuff);
            }
            else
            {
                return;
            }
        }
        RefreshState();
    }

    /// <summary>
    /// Sends the main token and the material tokens joined by "&amp;", for example two materials
    /// give "tokA&amp;tokB". Nothing is sent unless exactly cost_num − 1 materials are chosen.
    /// </summary>
    private void OnBtnCompose()
    {
        if (mainStuff == null)
        {
            return;
        }
        ItemComposeInfo itemComposeInfo = ConfigMgr.Instance.GetItemComposeInfo(mainStuff.id);
        if (matStuffs.Count != itemComposeInfo.cost_num - 1)
        {
            return;
        }

        Dbase dbase = new Dbase();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < matStuffs.Count; i++)
        {
            sb.Append(matStuffs[i].Token);
            if (i != matStuffs.Count - 1)
            {
                sb.Append("&");
            }
        }

        dbase.Add("mainToken", mainStuff.Token);
        dbase.Add("matToken", sb.ToString());
        GameSession.Instance.SendAsyn(MsgID.CMD_EQUIP_COMBINE, dbase, ComposeCallback, true, 4000L, false);
        oldID = mainStuff.id;
    }

    /// <summary>
    /// On success, shows any bonuses, opens the success dialog for oldID and reloads the panel. On
    /// failure, it shows the server's description and keeps the current selection.
    /// </summary>
    private void ComposeCallback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            List<Dbase> bonusLst = args.QueryList<Dbase>("bonusLst");
            if (bonusLst.Count > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(bonusLst));
            }
            ItemRankUpSucDlg ctrl = DlgMgr.Instance.ShowDlg("ItemRankUpSucDlg", DlgGroup.Middle).GetComponent<ItemRankUpSucDlg>();
            ctrl.SetData(oldID);
            oldID = 0;
            OnComposeCompleted();
            return;
        }
        MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
    }

    /// <summary>
    /// 批量合成方法
    /// </summary>
    private void OnBatchCompose()
    {
        // Returns early while function 30901 is still locked.
        if (!FuncActivateMgr.Instance.CheckFuncActive(30901, true))
        {
            return;
        }
        ItemComposeQuicklyDlg ctrl = DlgMgr.Instance.ShowDlg("ItemComposeQuicklyDlg", DlgGroup.Middle).GetComponent<ItemComposeQuicklyDlg>();
        if (ctrl != null)
        {
            ctrl.SetData(BatchComposeCallback);
        }
    }

    /// <summary>
    /// 批量合成消息回调
    /// </summary>
    private void BatchComposeCallback(List<int> lstType)
    {
        // The quick dialog receives the chosen sub types and calls OnComposeCompleted when it
        // finishes, which reloads this panel.
        ItemRankUpQuickDlg ctrl = DlgMgr.Instance.ShowDlg("ItemRankUpQuickDlg", DlgGroup.Middle).GetComponent<ItemRankUpQuickDlg>();
        if (ctrl != null)
        {
            //重置主合成对象
            mainStuff = null;
            ctrl.SetData(lstType,OnComposeCompleted);
        }
    }

    /// <summary>
    /// Clears the selection and rebuilds the list from the player's current stuff, then updates the
    /// red point for DlgPractice.
    /// </summary>
    private void OnComposeCompleted()
    {
        LoadPanel(null);
        RedPointMgr.Instance.Perform("DlgPractice", (Dbase)null);
    }
}
