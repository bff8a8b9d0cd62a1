/*
 * Hands the five dialog layer canvases to DlgMgr in Awake, so this must wake before any dialog is
 * shown with a default parent; the two map canvases stay local. It also registers ClearDlg with
 * JumpMgr under DlgID.DlgMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasGroup : MonoBehaviour
{
    public Canvas BottomCanvas;
    public Canvas CurBottomCanvas;
    public Canvas NormalCanvas;
    public Canvas MiddleCanvas;
    public Canvas TopCanvas;
    public Canvas MapCanvas;
    public Canvas MapBottomCanvas;

    void Awake()
    {
        DlgMgr.Instance.BottomCanvas = BottomCanvas.transform;
        DlgMgr.Instance.CurBottomCanvas = CurBottomCanvas.transform;
        DlgMgr.Instance.NormalCanvas = NormalCanvas.transform;
        DlgMgr.Instance.MiddleCanvas = MiddleCanvas.transform;
        DlgMgr.Instance.TopCanvas = TopCanvas.transform;

        JumpMgr.Instance.Register(DlgID.DlgMain, ClearDlg);
    }

    void ClearDlg()
    {
        // Only direct children of the middle and top layers are deactivated. DlgMgr keeps them
        // cached, so ShowDlg can bring them back.
        foreach (Transform child in MiddleCanvas.transform)
        {
            child.gameObject.SetActive(false);
        }

        foreach (Transform child in TopCanvas.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    void ScreenAdapter()
    {
        int rootWidth = 750;
        // The reference layout is 750x1334, a ratio of about 1.779. A 1080x2340 screen (about
        // 2.167) is taller, so the scalers match width (0). A 1536x2048 screen (about 1.333) is
        // wider and matches height (1).
        float rootWHRatio = 1334f / rootWidth;
        int curWidth = Screen.width;
        float curWHRatio = Screen.height * 1f / curWidth;

        BottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        CurBottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        NormalCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        MiddleCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        TopCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        MapCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
        MapBottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curWHRatio >= rootWHRatio ? 0 : 1;
    }
}
