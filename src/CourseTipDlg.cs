/*
 * Shows a course's name, its rewards and its fatigue cost, and clicking the background image hides
 * the dialog. SetData looks up the course config, optionally shows the title and clears the list.
 * It then adds one text row per reward computed for the current player, and one final row for
 * fatigue.
 */
using Game.Config;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CourseTipDlg : MonoBehaviour
{
    //==============================================================
    Text txtName;
    Text txtTitle;
    Transform tfList;
    GameObject goItem;

    Image imgBg;

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        txtName = uiCtrlPair.GetCtrlComponent<Text>("txtName");
        txtTitle = uiCtrlPair.GetCtrlComponent<Text>("txtTitle");
        tfList = uiCtrlPair.GetCtrlComponent<Transform>("tfList");
        goItem = uiCtrlPair.GetCtrl("goItem");
        imgBg = uiCtrlPair.GetCtrlComponent<Image>("imgBg");
        EventTriggerListener.Get(this.imgBg.gameObject).onPointerClick.AddListener(delegate (UnityEngine.EventSystems.PointerEventData d)
        {
            this.gameObject.SetActive(false);
        });
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int cid, bool hastitle = false)
    {
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(cid);

        txtName.text = info.name;

        txtTitle.gameObject.SetActive(hastitle);

        GameObjectUtil.ClearChildren(tfList);

        // Rewards come from a business helper applied to the player and course and are expanded
        // into RewardInfo entries; an empty list adds no reward rows.
        List<RewardInfo> lst = ConfigHelper.GetRewardList(
            DraroTia.Business.bnCommonHelper.GetCourseReward(PlayerMgr.Instance.Player, info));

        GameObject obj;
        if (lst.Count > 0)
        {
            RewardInfo rInfo = null;    //课程奖励
            for (int i = 0; i < lst.Count; i++)
            {
                rInfo = lst[i];

                obj = GameObjectUtil.CreateItem(goItem, tfList);

                if (null != obj)
                {
                    // Rows read as "name +count", with rich text colouring the amount green.
                    obj.GetComponent<Text>().text = string.Format("{0} <color=green>+{1}</color>",
                        BonusType.GetBonusName(rInfo.reward_type), rInfo.reward_count);
                }
            }
        }

        //体力消耗
        obj = GameObjectUtil.CreateItem(goItem, tfList);

        if (null != obj)
        {
            // The fatigue row is always added last, named through bonus type 100 and coloured red.
            obj.GetComponent<Text>().text = string.Format("{0} <color=red>+{1}</color>",
                BonusType.GetBonusName(100), info.add_fatigue);
        }
    }
}
