/*
 * Pops up the name and reward list of one expect entry, and closes when its background image is
 * clicked. SetData looks up the entry's config, clears the previous rows and clones goItem once
 * per reward. Each row shows the bonus name followed by a green plus count.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using UnityEngine.EventSystems;

public class ExpectTipDlg : MonoBehaviour
{
    Text txtName;
    Text txtNewTitle;
    Text txtDoneTitle;
    Transform tfList;
    GameObject goItem;
    Image imgBg;

    void Awake()
    {
        UICtrlPair uicp = GetComponent<UICtrlPair>();
        txtName = uicp.GetCtrlComponent<Text>("txtName");
        txtNewTitle = uicp.GetCtrlComponent<Text>("txtNewTitle");
        txtDoneTitle = uicp.GetCtrlComponent<Text>("txtDoneTitle");
        tfList = uicp.GetCtrlComponent<Transform>("tfList");
        goItem = uicp.GetCtrl("goItem");
        imgBg = uicp.GetCtrlComponent<Image>("imgBg");
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((PointerEventData d) =>
        {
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

    public void SetData(int epid, bool hastitle = false)
    {
        ExpectInfo expectInfo = Game.Config.ConfigMgr.Instance.GetExpectInfo(epid);
        txtName.text = expectInfo.name;

        txtNewTitle.gameObject.SetActive(false);
        // The new title is always hidden. The done title shows only when hastitle is true;
        // ExpectItem's call relies on the default false.
        txtDoneTitle.gameObject.SetActive(hastitle);
        
        GameObjectUtil.ClearChildren(tfList);
        List<RewardInfo> lst = Game.Config.ConfigHelper.GetRewardList(expectInfo.reward);
        // An empty reward list leaves the list with no rows after clearing.
        if (lst.Count > 0)
        {
            GameObject goItemClone;
            RewardInfo info = null;

            for (int i = 0; i < lst.Count; i++)
            {
                info = lst[i];
                goItemClone = GameObjectUtil.CreateItem(goItem, tfList);
                if (goItemClone != null)
                {
                    goItemClone.GetComponent<Text>().text = string.Format("{0} <color=green>+{1}</color>", BonusType.GetBonusName(info.reward_type), info.reward_count);
                }
            }
        }
    }
}
