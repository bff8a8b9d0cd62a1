/*
 * A popup listing every condition of a condition group under a title. SetData clears the list and
 * creates one ConditionItem per condition, and each row shows its own met state. Clicking the
 * background hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CourseLearnConditionDlg : MonoBehaviour
{
    private Text txtTitle;
    private Transform tfList;
    private GameObject goItem;

    /// <summary>
    /// 背景
    /// </summary>
    private Image imgBg;
    private void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        tfList = pair.GetCtrlComponent<Transform>("tfList");
        goItem = pair.GetCtrl("goItem");
        txtTitle = pair.GetCtrlComponent<Text>("txtTitle");
        imgBg = pair.GetCtrlComponent<Image>("imgBg");

        // The popup is hidden rather than destroyed, which is why SetData clears the old rows
        // before adding new ones.
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d) =>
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

    public void SetData(string title,int gpid)
    {
        txtTitle.text = title;
        GameObjectUtil.ClearChildren(tfList);
        List<Game.Config.CondInfo> lstConds = Game.Config.ConfigHelper.GetConditionsInGp(gpid);
        for (int i = 0; i < lstConds.Count; i++)
        {
            AddItem(lstConds[i]);
        }
    }

    void AddItem(Game.Config.CondInfo info)
    {
        GameObject go = GameObjectUtil.CreateItem(goItem, tfList);
        // A row is filled only if CreateItem returned an object.
        if (go != null)
        {
            ConditionItem cs = go.GetComponent<ConditionItem>();
            cs.SetData(info);
        }
    }
}
