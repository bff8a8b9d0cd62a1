using System.Collections;
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a plan the server has carried out: its courses appear one after another, then the result
/// panel PlanEndTipDlg opens with the same data. A tap on the background skips to the result.
/// </summary>
public class PlanExecuteDlg : MonoBehaviour
{
    Transform tfList;
    GameObject goItem;
    Image imgBg;

    List<int> CidList;
    List<int> UpLevelList;
    int ExecuteMode;

    /// <summary>
    /// Seconds each course stays alone on screen before the next one appears.
    /// </summary>
    const float StepTime = 0.5f;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfList = pair.GetCtrlComponent<Transform>("tfList");
        goItem = pair.GetCtrl("goItem");
        imgBg = pair.GetCtrlComponent<Image>("imgBg");
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d) => { ShowEnd(); });
    }

    /// <summary>
    /// cidList is the executed courses in order, lstUpLevel the skills they raised ("sk" of the
    /// reply), exeMode 0 for a normal run and 1 for a continuous one.
    /// </summary>
    public void SetData(List<int> cidList, List<int> lstUpLevel, int exeMode)
    {
        // Copied, as the plan screen clears its own pick list when it opens again.
        CidList = new List<int>(cidList);
        UpLevelList = lstUpLevel;
        ExecuteMode = exeMode;
        GameObjectUtil.ClearChildren(tfList);
        StopAllCoroutines();
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        for (int i = 0; i < CidList.Count; i++)
        {
            GameObjectUtil.CreateItem(goItem, tfList).GetComponent<Text>().text = ConfigMgr.Instance.GetCourseInfo(CidList[i]).name;
            yield return new WaitForSeconds(StepTime);
        }
        ShowEnd();
    }

    void ShowEnd()
    {
        // Hiding the dialog also stops the playing, so the result opens once.
        gameObject.SetActive(false);
        GameObject dlg = DlgMgr.Instance.ShowDlg("PlanEndTipDlg", DlgGroup.Middle);
        if (dlg != null)
        {
            dlg.GetComponent<PlanEndTipDlg>().SetData(CidList, UpLevelList, ExecuteMode);
        }
    }
}
