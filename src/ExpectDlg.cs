/*
 * Lists the player's expect entries that are in status 1 or 2 and lets entries be claimed. SetData
 * rebuilds the list from the profile's ExpectList, ordered by status, then config sort, then id.
 * It creates one ExpectItem per entry, with OnReceive as its claim callback. A claim sends the
 * entry id to the server; on success the list is rebuilt and the reward text is shown. curepid
 * carries the claimed id from the request to its callback.
 */
using System;
using System.Collections.Generic;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class ExpectDlg : MonoBehaviour
{
    Transform tfList;
    GameObject goItem;

    Button btnClose;
    Text txtFinalExpect;

    List<ExpectItem> lstItems;

    int curepid;

    void Awake()
    {
        lstItems = new List<ExpectItem>();
        UICtrlPair uicp = GetComponent<UICtrlPair>();
        tfList = uicp.GetCtrlComponent<Transform>("tfList");
        goItem = uicp.GetCtrl("goItem");
        txtFinalExpect = uicp.GetCtrlComponent<Text>("txtExpect");

        btnClose = uicp.GetCtrlComponent<Button>("btnClose");
        btnClose.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData()
    {
        // Old row objects and item references are cleared first, so repeated calls do not add
        // duplicate rows.
        GameObjectUtil.ClearChildren(tfList);
        lstItems.Clear();
        Dbase db = PlayerMgr.Instance.Player.GrowProfile.ExpectList;
        List<KeyValuePair<Game.Config.ExpectInfo, int>> listDB = new List<KeyValuePair<Game.Config.ExpectInfo, int>>();
        int epid = 0;
        int status = 0;
        foreach (KeyValuePair<string, object> kvp in db)
        {
            // Each value must be a Dbase, and each key must be a numeric id for int.Parse. Entries
            // with any status other than 1 or 2 are left out of the list.
            status = ((Dbase)kvp.Value).QueryInt("s");
            if (status == 1 || status == 2)
            {
                epid = int.Parse(kvp.Key);
                listDB.Add(new KeyValuePair<Game.Config.ExpectInfo, int>(Game.Config.ConfigMgr.Instance.GetExpectInfo(epid), status));
            }
        }
        listDB.Sort(new Comparison<KeyValuePair<Game.Config.ExpectInfo, int>>(Sort));

        for (int i = 0; i < listDB.Count; i++)
        {
            AddItem(listDB[i].Key.id);
        }

        SetFinalExpect();
    }

    int Sort(KeyValuePair<Game.Config.ExpectInfo, int> a, KeyValuePair<Game.Config.ExpectInfo, int> b)
    {
        // Status is compared in descending order, so status 2 entries, the ones showing a claim
        // button, come before status 1. Ties fall back to ascending config sort, then ascending
        // id. For example, (status 1, sort 3) against (status 2, sort 5): status 2 wins, so the
        // second entry comes first.
        int retValue = b.Value.CompareTo(a.Value);
        if (retValue == 0)
        {
            retValue = a.Key.sort.CompareTo(b.Key.sort);
            if (retValue == 0)
            {
                retValue = a.Key.id.CompareTo(b.Key.id);
            }
        }
        return retValue;
    }

    void AddItem(int epid)
    {
        GameObject go = GameObjectUtil.CreateItem(goItem, tfList);
        if (go != null)
        {
            ExpectItem item = go.GetComponent<ExpectItem>();
            item.SetData(epid, OnReceive);
            lstItems.Add(item);
        }
    }

    void SetFinalExpect()
    {
        // The text depends on the answer to choice 0. Any value outside 0 to 2 gets the default
        // text.
        switch (PlayerMgr.Instance.Player.GrowProfile.GetChoiceAnswer(0))
        {
            case 0:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_99", "成为号令天下的武林至尊");
                break;
            case 1:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_102", "成为江湖传说的绝顶高手");
                break;
            case 2:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_105", "成为普通低调的隐世大神");
                break;
            default:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_108", "我把你说啥给忘了-_-!");
                break;
        }
    }

    /// <summary>
    /// The id is kept in curepid because the reply callback receives only the server data.
    /// </summary>
    void OnReceive(ExpectItem item)
    {
        curepid = item.expectID;
        Dbase data = new Dbase();
        data.Add("id", curepid);
        GameSession.Instance.SendAsyn(MsgID.CMD_EXPECT_RECEIVE, data, OnReceiveCallback, true, 4000L, false);
    }

    void OnReceiveCallback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            // The list is rebuilt from the updated profile before the reward for curepid is looked
            // up in config and shown.
            SetData();
            
            ShowRewardTip(curepid);
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
        }
    }

    void ShowRewardTip(int expid)
    {
        List<Dbase> lst = bnRewardHelper.GetRewards(Game.Config.ConfigMgr.Instance.GetExpectInfo(expid).reward);

        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(lst));
    }
}
