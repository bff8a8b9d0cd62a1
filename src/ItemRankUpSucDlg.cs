/*
 * Shows the result of raising one item to its merge reward: the new item, an old-versus-new pair,
 * both rank names and a table of stat changes. SetData takes the old item id. ShowInfo then looks
 * up its compose entry to find the new id and fills the item slots, SetProp and SetRank from
 * config. Clicking the background hides the dialog. If the compose entry is missing, nothing is
 * refreshed and the previous contents stay.
 */
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemRankUpSucDlg : MonoBehaviour
{
    private Transform tfOld;
    private Transform tfNew;
    private Transform tfItem;
    private Transform tfPropContent;
    private Image imgRankIcon;
    private Text txtOldRank;
    private Text txtNewRank;
    private GameObject goProp;
    /// <summary>
    /// oldId comes from SetData; newId is the reward item of oldId's compose entry and is set in
    /// ShowInfo.
    /// </summary>
    private int oldId;
    private int newId;

    private void Awake()
    {
        var ctrl = GetComponent<UICtrlPair>();
        tfOld = ctrl.GetCtrlComponent<Transform>("tfOld");
        tfNew = ctrl.GetCtrlComponent<Transform>("tfNew");
        tfItem = ctrl.GetCtrlComponent<Transform>("tfItem");
        tfPropContent = ctrl.GetCtrlComponent<Transform>("tfPropContent");
        txtOldRank = ctrl.GetCtrlComponent<Text>("txtOldRank");
        txtNewRank = ctrl.GetCtrlComponent<Text>("txtNewRank");
        imgRankIcon = ctrl.GetCtrlComponent<Image>("imgRankIcon");
        goProp = ctrl.GetCtrl("goProp");
        // The background is the only way to close this dialog. It hides the dialog rather than
        // destroying it, so another SetData can reuse it.
        EventTriggerListener.Get(ctrl.GetCtrl("BG")).onPointerClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    public void SetData(int id)
    {
        oldId = id;
        ShowInfo();
    }

    private void ShowInfo()
    {
        ItemComposeInfo compInfo = ConfigMgr.Instance.GetItemComposeInfo(oldId);
        if (compInfo == null)
        {
            return;
        }

        newId = compInfo.reward_item;
        // The slots are cleared before loading so that repeated SetData calls don't stack
        // controls. tfItem and tfNew both show the new item, and tfOld shows the old one.
        tfItem.ClearChildren();
        tfOld.ClearChildren();
        tfNew.ClearChildren();
        DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfItem).GetComponent<StuffItemCtrl>().SetData_Tmp(newId, 1);
        DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfOld).GetComponent<StuffItemCtrl>().SetData_Tmp(oldId, 1);
        DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfNew).GetComponent<StuffItemCtrl>().SetData_Tmp(newId, 1);
        SetProp();
        SetRank();
    }

    /// <summary>
    /// If the config for either item or either rank is missing, both labels and the icon are left
    /// untouched.
    /// </summary>
    private void SetRank()
    {
        Game.Config.ItemInfo oldInfo = ConfigMgr.Instance.GetItemInfo(oldId);
        Game.Config.ItemInfo newInfo = ConfigMgr.Instance.GetItemInfo(newId);
        if (oldInfo == null || newInfo == null)
        {
            return;
        }

        RankInfo info1 = ConfigMgr.Instance.GetRankInfo(oldInfo.rank);
        RankInfo info2 = ConfigMgr.Instance.GetRankInfo(newInfo.rank);
        if (info1 == null || info2 == null)
        {
            return;
        }

        // Each rank name is wrapped in a rich-text colour tag, with the rank's colour value after
        // the #. The icon always shows the new rank.
        txtOldRank.text = string.Format("<color=#{0}>{1}</color>", info1.color, info1.name);
        txtNewRank.text = string.Format("<color=#{0}>{1}</color>", info2.color, info2.name);
        imgRankIcon.sprite = IconMgr.GetRankIcon(info2.sign_icon.ToString());
    }


    /// <summary>
    /// Builds one row per stat, with the old value beside the new one. The score row always comes
    /// first, then flat bonuses, then percentage bonuses. A stat gets a row only when its old or
    /// new value is positive, so a stat that stays at 0 is hidden. Each pair is held in a Vector2,
    /// with x for the old value and y for the new one.
    /// </summary>
    private void SetProp()
    {
        List<KeyValuePair<string, Vector2>> dataListAdd = new List<KeyValuePair<string, Vector2>>();
        List<KeyValuePair<string, Vector2>> dataListRate = new List<KeyValuePair<string, Vector2>>();
        EquipPropInfo oPropInfo = ConfigMgr.Instance.GetEquipPropInfo(oldId);
        EquipPropInfo nPropInfo = ConfigMgr.Instance.GetEquipPropInfo(newId);
        // If either id lacks prop config, the rows keep their previous contents, because clearing
        // happens further down.
        if (oPropInfo == null || nPropInfo == null)
        {
            return;
        }

        if (oPropInfo.add_hp > 0 || nPropInfo.add_hp > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_167", "气血"),
                new Vector2(oPropInfo.add_hp, nPropInfo.add_hp)));
        }

        if (oPropInfo.add_attack > 0 || nPropInfo.add_attack > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_168", "攻击"),
                new Vector2(oPropInfo.add_attack, nPropInfo.add_attack)));
        }

        if (oPropInfo.add_defend > 0 || nPropInfo.add_defend > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_169", "防御"),
                new Vector2(oPropInfo.add_defend, nPropInfo.add_defend)));
        }

        if (oPropInfo.add_agi > 0 || nPropInfo.add_agi > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_170", "兵器"),
                new Vector2(oPropInfo.add_agi, nPropInfo.add_agi)));
        }

        if (oPropInfo.add_str > 0 || nPropInfo.add_str > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_171", "外功"),
                new Vector2(oPropInfo.add_str, nPropInfo.add_str)));
        }

        if (oPropInfo.add_mag > 0 || nPropInfo.add_mag > 0)
        {
            dataListAdd.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_172", "内功"),
                new Vector2(oPropInfo.add_mag, nPropInfo.add_mag)));
        }

        // rate
        if (oPropInfo.add_hp_percent > 0 || nPropInfo.add_hp_percent > 0)
        {
            // Percentage fields are divided by 100 before display, so a stored 250 shows as 2.5%.
            // The rate rows reuse the text keys of the flat rows.
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_167", "气血"),
                new Vector2(oPropInfo.add_hp_percent / 100f, nPropInfo.add_hp_percent / 100f)));
        }

        if (oPropInfo.add_attack_percent > 0 || nPropInfo.add_attack_percent > 0)
        {
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_168", "攻击"),
                new Vector2(oPropInfo.add_attack_percent / 100f, nPropInfo.add_attack_percent / 100f)));
        }

        if (oPropInfo.add_defend_percent > 0 || nPropInfo.add_defend_percent > 0)
        {
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_169", "防御"),
                new Vector2(oPropInfo.add_defend_percent / 100f, nPropInfo.add_defend_percent / 100f)));
        }

        if (oPropInfo.add_agi_percent > 0 || nPropInfo.add_agi_percent > 0)
        {
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_170", "兵器"),
                new Vector2(oPropInfo.add_agi_percent / 100f, nPropInfo.add_agi_percent / 100f)));
        }

        if (oPropInfo.add_str_percent > 0 || nPropInfo.add_str_percent > 0)
        {
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_171", "外功"),
                new Vector2(oPropInfo.add_str_percent / 100f, nPropInfo.add_str_percent / 100f)));
        }

        if (oPropInfo.add_mag_percent > 0 || nPropInfo.add_mag_percent > 0)
        {
            dataListRate.Add(new KeyValuePair<string, Vector2>(
                LanguageMgr.Instance.GetText("DLGENHANCE_172", "内功"),
                new Vector2(oPropInfo.add_mag_percent / 100f, nPropInfo.add_mag_percent / 100f)));
        }

        // goProp is cloned once per row, in the order score, flat, then rate.
        tfPropContent.ClearChildren();
        GameObject item = GameObjectUtil.CreateItem(goProp, tfPropContent);
        SetPropAdd(item, LanguageMgr.Instance.GetText("ITEMRANKUPSUCDLG_123", "战力"), oPropInfo.score, nPropInfo.score);
        foreach (var VARIABLE in dataListAdd)
        {
            item = GameObjectUtil.CreateItem(goProp, tfPropContent);
            // Flat values are cast back to int for display.
            SetPropAdd(item, VARIABLE.Key, (int) VARIABLE.Value.x, (int) VARIABLE.Value.y);
        }

        foreach (var VARIABLE in dataListRate)
        {
            item = GameObjectUtil.CreateItem(goProp, tfPropContent);
            SetPropPercent(item, VARIABLE.Key, VARIABLE.Value.x, VARIABLE.Value.y);
        }
    }

    /// <summary>
    /// Fills the NameTxt, OldValTxt and NewValTxt children of a cloned row, so the row template
    /// must contain all three.
    /// </summary>
    private void SetPropAdd(GameObject propItem, string name, int oldVal, int newVal)
    {
        propItem.transform.Find("NameTxt").GetComponent<Text>().text = name;
        propItem.transform.Find("OldValTxt").GetComponent<Text>().text = oldVal.ToString();
        propItem.transform.Find("NewValTxt").GetComponent<Text>().text = newVal.ToString();
    }

    /// <summary>
    /// Works like SetPropAdd but prints the float with a percent sign, so 2.5 becomes 2.5%.
    /// </summary>
    private void SetPropPercent(GameObject propItem, string name, float oldVal, float newVal)
    {
        propItem.transform.Find("NameTxt").GetComponent<Text>().text = name;
        propItem.transform.Find("OldValTxt").GetComponent<Text>().text = oldVal.ToString() + "%";
        propItem.transform.Find("NewValTxt").GetComponent<Text>().text = newVal.ToString() + "%";
    }
}
