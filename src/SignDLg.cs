/*
 * Fills each assigned sign item with its 1-based position, and again whenever a RefreshSign event
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignDlg : MonoBehaviour {
    public SignItemCtrl[] ctrls;
    void Awake()
    {
        EventSystemManager.Instance.AddListener("RefreshSign", (Swift.Lib.Dbase d) => { SetData(); });
    }
    public void SetData()
    {
        for (int i = 0; i < ctrls.Length; i++)
        {
            ctrls[i].SetData(i + 1);
        }
    }
}
