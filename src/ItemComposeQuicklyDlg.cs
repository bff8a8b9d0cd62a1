/*
 * Shows a set of toggles, each mapped to an integer sub-type key, and passes the ticked keys to a
 * caller-supplied callback when the player confirms. Awake wires the controls and the
 * key-to-toggle map. SetData must run after Awake: it stores the callback, tints the confirm label
 * and fills the tip with the name of the player's highest-rank item. Every toggle change re-runs
 * the availability scan, which rebuilds lstType from the toggles first. Confirming with nothing
 * composable shows a tip and leaves the dialog open; otherwise the callback receives lstType and
 * the dialog hides.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Swift.Server;

public class ItemComposeQuicklyDlg : MonoBehaviour
{
    private Toggle tg0;
    private Toggle tg1;
    private Toggle tg2;
    private Toggle tg3;
    private Toggle tg4;
    private Toggle tg5;
    private Toggle tg6;
    private Toggle tg7;
    /// <summary>
    /// Holds the sub-type keys of the ticked toggles. The callback receives this same list
    /// instance, and later scans clear and refill it.
    /// </summary>
    List<int> lstType = new List<int>();
    /// <summary>
    /// The keys are sub-type values, not toggle positions; for example tg2 maps to 7. A duplicate
    /// key would make Add throw in Awake.
    /// </summary>
    Dictionary<int, Toggle> dicToggle = new Dictionary<int, Toggle>();
    private Button btnGet;
    private Button btnClose;
    private Text txtTip;

    private Action<List<int>> BtnGetDown;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        tg0 = pair.GetCtrlComponent<Toggle>("tg0");
        tg1 = pair.GetCtrlComponent<Toggle>("tg1");
        tg2 = pair.GetCtrlComponent<Toggle>("tg2");
        tg3 = pair.GetCtrlComponent<Toggle>("tg3");
        tg4 = pair.GetCtrlComponent<Toggle>("tg4");
        tg5 = pair.GetCtrlComponent<Toggle>("tg5");
        tg6 = pair.GetCtrlComponent<Toggle>("tg6");
        tg7 = pair.GetCtrlComponent<Toggle>("tg7");

        btnGet = pair.GetCtrlComponent<Button>("btnGet");
        btnClose = pair.GetCtrlComponent<Button>("btnClose");
        txtTip = pair.GetCtrlComponent<Text>("txtTip");

        btnGet.onClick.AddListener(OnBtnGet);
        btnClose.onClick.AddListener(() => { gameObject.SetActive(false); });

        dicToggle.Add(1, tg0);
        dicToggle.Add(3, tg1);
        dicToggle.Add(7, tg2);
        dicToggle.Add(5, tg3);
        dicToggle.Add(2, tg4);
        dicToggle.Add(8, tg5);
        dicToggle.Add(6, tg6);
        dicToggle.Add(4, tg7);

        foreach(var tog in dicToggle.Values)
        {
            tog.onValueChanged.AddListener(OnTgChanged);
        }
    }

    public void SetData(Action<List<int>> OnBatchCompose)
    {
        BtnGetDown = OnBatchCompose;
        UpdateGetBtn();

        // The returned rank info is read without a null check, so the config must contain the
        // player's highest-rank item for the tip to be filled.
        Game.Config.RankItemInfo info = ConfigMgr.Instance.GetRankItemInfo(bnCommonHelper.GetHighestRankItem(PlayerMgr.Instance.Player));
        txtTip.text = string.Format(LanguageMgr.Instance.GetText("ItemComposeQuicklyDlg_11", ""), info.name);
    }

    private void OnTgChanged(bool isOn)
    {
        UpdateGetBtn();
    }

    /// <summary>
    /// For each ticked sub type, takes the player's stuff of that sub type and the compose groups
    /// found in it, then walks every item id in each group. It returns true at the first qualifying
    /// item. With no toggle ticked, the loop body never runs and the result is false.
    /// </summary>
    private bool CheckComposeAvailable()
    {
        UpdateLstType();
        PlayerData playerData = PlayerMgr.Instance.Player;
        foreach (int subType in lstType)
        {
            List<Stuff> tmp = bnCommonHelper.GetPlayerStuff(playerData, 100, subType, false);
            List<int> lst = bnCommonHelper.GetComposeGroupInStuffs(tmp);
            foreach (int group in lst)
            {
                List<int> lstItem = ConfigHelper.GetComposeGroup(group);
                foreach (int id in lstItem)
                {
                    ItemInfo it = ConfigMgr.Instance.GetItemInfo(id);
                    // A missing or non-mergeable item is skipped, so later items and groups are
                    // still checked.
                    if (it == null || it.compose != 1)
                    {
                        continue;
                    }
                    ItemComposeInfo comInfo = ConfigMgr.Instance.GetItemComposeInfo(id);
                    // A mergeable item that has no compose entry ends the whole scan with false
                    // instead of moving on.
                    if (comInfo == null)
                    {
                        return false;
                    }
                    // An item qualifies when it has a reward, its level is below the player's
                    // highest rank item, and enough unused copies exist. For example, cost_num 3
                    // passes with 3 unused copies and fails with 2.
                    if (comInfo.reward_item != 0
                        && it.level_id < bnCommonHelper.GetHighestRankItem(playerData)
                        && bnCommonHelper.GetUnusedStuffCount(playerData, id) >= comInfo.cost_num)
                    {
                        return true;
                    }

                }
            }
        }
        return false;
    }

    private void OnBtnGet()
    {
        UpdateLstType();
        if (!CheckComposeAvailable())
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("ITEMCOMPOSEQUICKLYDLG_103", "当前没有装备可以合成！"));
            return;
        }
        // The callback receives the live lstType list, not a copy.
        BtnGetDown?.Invoke(lstType);
        gameObject.SetActive(false);
    }


    private void ChangeColor(Graphic obj, string strCol)
    {
        Color color = new Color();
        ColorUtility.TryParseHtmlString(strCol, out color);
        obj.color = color;
    }

    /// <summary>
    /// Only the label colour changes; the button stays clickable, so OnBtnGet repeats the check
    /// before acting.
    /// </summary>
    private void UpdateGetBtn()
    {
        if (CheckComposeAvailable())
        {
            ChangeColor(btnGet.GetComponentInChildren<Text>(), "#FFF773");
        }
        else
        {
            ChangeColor(btnGet.GetComponentInChildren<Text>(), "#FFFFFF");
        }
    }

    private void UpdateLstType()
    {
        lstType.Clear();
        foreach(var kv in dicToggle)
        {
            if (kv.Value.isOn)
            {
                lstType.Add(kv.Key);
            }
        }
    }
}
