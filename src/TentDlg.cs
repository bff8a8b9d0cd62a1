using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Home tab: the camp's buildings (one Grid button per TentCateDefine category, in allLst order),
/// the chosen building's level, output and upgrade cost, its upgrade (3507), and the ways into the
/// sect (DlgMenpai) and the market (DlgYingsheng).
/// </summary>
public class TentDlg : MonoBehaviour
{
    private Transform tfGrid;
    private Image imgBuilding;
    private Text txtName;
    private Text txtLevel;
    private Text txtDesc;
    private Text txtProduct;
    private Text txtCost;
    private Button btnUpgrade;
    private int curCode = TentCateDefine.Money;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfGrid = pair.GetCtrlComponent<Transform>("Grid");
        imgBuilding = pair.GetCtrlComponent<Image>("imgBuilding");
        txtName = pair.GetCtrlComponent<Text>("txtName");
        txtLevel = pair.GetCtrlComponent<Text>("txtLevel");
        txtDesc = pair.GetCtrlComponent<Text>("txtDesc");
        txtProduct = pair.GetCtrlComponent<Text>("txtProduct");
        txtCost = pair.GetCtrlComponent<Text>("txtCost");
        btnUpgrade = pair.GetCtrlComponent<Button>("btnUpgrade");

        for (int i = 0; i < TentCateDefine.allLst.Count && i < tfGrid.childCount; i++)
        {
            int code = TentCateDefine.allLst[i];
            tfGrid.GetChild(i).GetComponent<Button>().onClick.AddListener(() => OnBuildingClick(code));
        }
        btnUpgrade.onClick.AddListener(OnBtnUpgrade);
        pair.GetCtrlComponent<Button>("btnMenpai").onClick.AddListener(OnBtnMenpai);
        pair.GetCtrlComponent<Button>("btnYingsheng").onClick.AddListener(OnBtnYingsheng);
        RedPointMgr.Instance.Register("TentDlg", transform);
    }

    void OnDestroy()
    {
        RedPointMgr.Instance.UnRegister("TentDlg");
    }

    public void SetData()
    {
        // A building without a tent row is not built in this version and stays hidden.
        for (int i = 0; i < TentCateDefine.allLst.Count && i < tfGrid.childCount; i++)
        {
            tfGrid.GetChild(i).gameObject.SetActive(ConfigMgr.Instance.GetTentInfo(TentCateDefine.allLst[i]) != null);
        }
        ShowBuilding(curCode);
    }

    /// <summary>
    /// Shows one building; the red points of the buildings are ids 601-605 (DlgMoneyTent...), one
    /// per category, each told its category as "ca".
    /// </summary>
    private void ShowBuilding(int code)
    {
        curCode = code;
        PlayerData player = PlayerMgr.Instance.Player;
        TentInfo info = ConfigMgr.Instance.GetTentInfo(code);
        int level = player.GrowProfile.GetBuildLevel(code);
        TentUpgradeInfo cur = ConfigHelper.GetTUInfo(code, level);
        if (info != null)
        {
            txtName.text = info.name;
            txtDesc.text = info.upgrade_desc;
            imgBuilding.sprite = IconMgr.GetBuilding(info.building_icon.ToString());
        }
        txtLevel.text = string.Format(LanguageMgr.Instance.GetText("TENTDLG_1", "{0}/{1}级"), level, player.GrowProfile.GetBuildLevelLimit(code));
        txtProduct.text = cur == null ? "" : string.Format("{0}+{1}", BonusType.GetBonusName(cur.product_type), cur.product_num);
        txtCost.text = cur == null ? "" : string.Format("{0} {1}", BonusType.GetBonusName(cur.require_type), cur.require_num);

        foreach (int ca in TentCateDefine.allLst)
        {
            RedPointMgr.Instance.Perform(DlgID.DlgMoneyTent - TentCateDefine.Money + ca, new Dbase("ca", ca));
        }
    }

    private void OnBuildingClick(int code)
    {
        ShowBuilding(code);
    }

    /// <summary>
    /// The same conditions as the building red point (RedPointChecker601): below the level cap,
    /// a row for the current level, and its cost paid.
    /// </summary>
    private void OnBtnUpgrade()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        int level = player.GrowProfile.GetBuildLevel(curCode);
        TentUpgradeInfo cur = ConfigHelper.GetTUInfo(curCode, level);
        if (level >= player.GrowProfile.GetBuildLevelLimit(curCode) || cur == null)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("TENTDLG_2", "已达等级上限"));
            return;
        }
        string err = CostMgr.Instance.Check(player, cur.require_type, cur.require_num);
        if (!string.IsNullOrEmpty(err))
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(err);
            return;
        }

        GameSession.Instance.SendAsyn(MsgID.CMD_BUILD_UPGRADE, new Dbase("ca", curCode), (res) => {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            ShowBuilding(curCode);
        }, true, 4000, false);
    }

    private void OnBtnMenpai()
    {
        DlgMgr.Instance.ShowDlg("DlgMenpai", DlgGroup.Middle).GetComponent<DlgMenpai>().SetData();
    }

    private void OnBtnYingsheng()
    {
        DlgMgr.Instance.ShowDlg("DlgYingsheng", DlgGroup.Middle).GetComponent<DlgYingsheng>().SetData();
    }
}
