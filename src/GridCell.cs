/*
 * Renders one grid-map cell from its config entry and a progress state, and reports clicks through
 * the callback it is given. SetData stores the id, state and callback and fills the name and
 * sequence text. Refresh then sets visibility from the state, and exactly one Show method applies
 * that state's colours and extras. A click reports the state stored at the last SetData, so
 * SetData must run again whenever the state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
public class GridCell : MonoBehaviour
{
    private const int StateInvisible = 0;
    private const int StateLocked = 1;
    private const int StateUnlocked = 2;
    private const int StateCompleted = 3;
    private const int CategoryBattling = 1;
    private const int CategoryTower = 2;
    private const int CategoryTrial = 3;
    private const int CategoryDialogue = 4;
    /// <summary>
    /// BossFlag is compared with the config's is_special field, and only for the battling category.
    /// </summary>
    private const int BossFlag = 2;

    private Image imgIcon;
    private Image imgBg;
    private Text txtSign;
    private Text txtName;
    private Text txtTip;
    private int gridID;
    private int state;
    private System.Action<int, int> OnBtnDown;
    /// <summary>
    /// Controls are looked up by name once here, so SetData must not run before Awake has filled
    /// them.
    /// </summary>
    private void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        imgIcon = pair.GetCtrlComponent<Image>("imgIcon");
        imgBg = pair.GetCtrlComponent<Image>("imgBg");
        txtSign = pair.GetCtrlComponent<Text>("txtSign");
        txtName = pair.GetCtrlComponent<Text>("txtName");
        txtTip = pair.GetCtrlComponent<Text>("txtTip");
        GetComponent<Button>().onClick.AddListener(OnBtnClick);
    }
    public void SetData(int gridID, System.Action<int, int> OnGridBtnDown, int state)
    {
        this.gridID = gridID;
        this.state = state;
        OnBtnDown = OnGridBtnDown;
        MapGridInfo info = ConfigMgr.Instance.GetMapGridInfo(this.gridID);
        txtName.text = info.name;
        // A sequence of "0" means no sign label; any other value is shown as is.
        if (info.sequence == "0") {
            txtSign.text = string.Empty;
        } else {
            txtSign.text = info.sequence;
        }
        // Refresh runs before the Show methods so they can re-enable text that Refresh hid, as the
        // invisible and locked cases do for special grids.
        Refresh();
        switch (state)
        {
            case StateInvisible:
                ShowInvisible();
                break;
            case StateCompleted:
                ShowCompleted();
                break;
            case StateUnlocked:
                ShowUnlocked();
                break;
            case StateLocked:
                ShowLocked();
                break;
            default:
                break;
        }
    }
    private void ShowInvisible()
    {
        ChangeColor(imgBg, "#121212");
        // Any nonzero is_special reveals the name and sign even though the cell cannot be played
        // yet.
        if (ConfigMgr.Instance.GetMapGridInfo(gridID).is_special != 0) {
            txtName.gameObject.SetActive(true);
            txtSign.gameObject.SetActive(true);
        }
    }
    private void ShowCompleted()
    {
        ChangeColor(txtName, "#B8B8B8");
        ChangeColor(imgBg, "#101C31");
    }
    private void ShowLocked()
    {
        ChangeColor(imgBg, "#292C42");
        if (ConfigMgr.Instance.GetMapGridInfo(gridID).is_special != 0) {
            txtName.gameObject.SetActive(true);
            txtSign.gameObject.SetActive(true);
        }
    }
    private void ShowUnlocked()
    {
        MapGridInfo info = ConfigMgr.Instance.GetMapGridInfo(gridID);
        ChangeColor(txtName, "#FFF773"); 
        switch (info.category)
        {
            case CategoryTrial:
                ChangeColor(imgBg, "#743D04");
                break;
            case CategoryTower:
                ChangeColor(imgBg, "#551964");
                break;
            case CategoryDialogue:
                ChangeColor(imgBg, "#095817");
                break;
            case CategoryBattling:
                // Only is_special equal to BossFlag gets the separate background; any other value
                // uses the plain battling colour.
                if (info.is_special == BossFlag)
                {
                    ChangeColor(imgBg, "#0081FF");
                }
                else
                {
                    ChangeColor(imgBg, "#036767");
                }
                break;
            default:
                break;
        }
        // A tip of "0" asks for a computed label that compares the player's power tier with the
        // tier this cell requires; any other tip text is shown verbatim.
        if (info.tip == "0")
        {
            NeiliInfo critNeili = ConfigHelper.GetNeiliInfoByVal(ConfigHelper.GetCellNeili(gridID));
            NeiliInfo playerNeili = ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
            // A player above the requirement by id gets the first label, and equal ids get the
            // second. When the player is below, the required exlevel_id is checked before
            // level_id. A higher required exlevel alone picks the third label, a higher level_id
            // with no higher exlevel picks the fourth, and anything else picks the fifth.
            if (playerNeili.id > critNeili.id)
            {
                txtTip.text = LanguageMgr.Instance.GetText("GRIDCELL_145", "<color=#323232>简    单</color>");
            }
            else if (playerNeili.id == critNeili.id)
            {
                txtTip.text = LanguageMgr.Instance.GetText("GRIDCELL_147", "<color=#FFFFFF>普    通</color>");
            }
            else if (critNeili.exlevel_id > playerNeili.exlevel_id)
            {
                txtTip.text = LanguageMgr.Instance.GetText("GRIDCELL_149", "<color=#A70709>极    难</color>");
            }
            else if (critNeili.level_id > playerNeili.level_id)
            {
                txtTip.text = LanguageMgr.Instance.GetText("GRIDCELL_151", "<color=#FF696B>超    难</color>");
            }
            else
            {
                txtTip.text = LanguageMgr.Instance.GetText("GRIDCELL_153", "<color=#ED8A1E>困    难</color>");
            }
        }
        else
        {
            txtTip.text = info.tip;
        }
        // An icon of 0 hides the icon; Refresh turns it back on at the next SetData for an
        // unlocked cell.
        if (info.icon != 0) {
            imgIcon.sprite = IconMgr.GetBonus(info.icon.ToString());
        }
        else {
            imgIcon.gameObject.SetActive(false);
        }
    }
    private void OnBtnClick()
    {
        // Sends the id and the state stored by the last SetData, not a fresh lookup.
        OnBtnDown?.Invoke(gridID, state);
    }
    private void Refresh()
    {
        gameObject.SetActive(true);
        txtName.gameObject.SetActive(state == StateCompleted || state == StateUnlocked);
        txtSign.gameObject.SetActive(state == StateUnlocked);
        txtTip.gameObject.SetActive(state == StateUnlocked);
        imgIcon.gameObject.SetActive(state == StateUnlocked);
    }
    /// <summary>
    /// The parse result is ignored, so an unparseable string leaves whatever colour
    /// TryParseHtmlString writes to the out value.
    /// </summary>
    private void ChangeColor(Graphic obj, string strCol)
    {
        Color color = new Color();
        ColorUtility.TryParseHtmlString(strCol, out color);
        obj.color = color;
    }
}
