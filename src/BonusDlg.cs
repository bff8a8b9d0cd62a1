/*
 * Fills a reward dialog with one item per Dbase entry. Awake looks up its controls and loads the
 * BonusItem prefab, and SetData rebuilds the list. Clicking the background only deactivates the
 * dialog, so the same instance can be filled again later.
 */
using System.Collections.Generic;
using UnityEngine;
using Swift.Lib;
using Game.Config;
using UnityEngine.UI;

public class BonusDlg : MonoBehaviour
{
    Text tipTxt;
    GameObject itemPrefab;
    Transform contentTrans;
    Text failTxt;
    Text titleTxt;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tipTxt = pair.GetCtrlComponent<Text>("TipTxt");
        contentTrans = pair.GetCtrlComponent<Transform>("Lst");
        itemPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        failTxt = pair.GetCtrlComponent<Text>("FailTxt");
        titleTxt = pair.GetCtrlComponent<Text>("TitleTxt");
        EventTriggerListener.Get(pair.GetCtrl("BG")).onPointerClick.AddListener((d) =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Awake must have run before this, because it fills every field used here. showFail true shows
    /// the fail text in place of the title. Old items are destroyed first, so calling this again
    /// replaces the list rather than adding to it.
    /// </summary>
    public void SetData(List<Dbase> bonusLst, string tip = "", bool showFail = false)
    {
        tipTxt.text = tip;
        failTxt.gameObject.SetActive(showFail);
        titleTxt.gameObject.SetActive(!showFail);
        GameObjectUtil.ClearChildren(contentTrans);
        for (int i = 0; i < bonusLst.Count; i++)
        {
            Dbase d = bonusLst[i];
            GameObject go = GameObjectUtil.CreateItem(itemPrefab, contentTrans);
            go.GetComponent<BonusCtrl>().SetData(d);
        }
    }
}
