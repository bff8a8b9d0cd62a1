/*
 * Shared manager that loads dialog prefabs from Resources and keeps one instance per name. By
 * default each dialog goes under one of five layer canvases, which UICanvasGroup.Awake assigns.
 * Showing reuses or loads the instance, brings it to the front and localizes its labels. Hiding
 * only deactivates it, so instances stay cached until DestroyAllDlg.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 显示对话框的管理器
/// </summary>
public class DlgMgr
{
    public static DlgMgr Instance = new DlgMgr();

    public Transform BottomCanvas { get; set; }
    public Transform CurBottomCanvas { get; set; }
    public Transform NormalCanvas { get; set; }
    public Transform MiddleCanvas { get; set; }
    public Transform TopCanvas { get; set; }

    const string path = "Prefabs/";
    /// <summary>
    /// Cache keyed by dialog name. Only ShowDlg adds to it; LoadDlg alone does not.
    /// </summary>
    Dictionary<string, GameObject> dlgDic = new Dictionary<string, GameObject>();

    public void Init()
    {
      
    }

    public void Destroy()
    {
        // Forgets the cached dialogs without destroying their objects.
        dlgDic.Clear();
    }

    // 删除所有界面
    public void DestroyAllDlg()
    {
        foreach (var go in dlgDic.Values)
        {
            GameObject.Destroy(go);
        }

        dlgDic.Clear();

        EventSystemManager.Instance.Init();

        // 重置对话框的状态
        DlgStateMgr.Instance.Init();
    }

    public GameObject ShowDlg(string name, DlgGroup group = DlgGroup.Middle, Transform parent = null)
    {
        // An explicit parent wins. Otherwise the group picks the canvas, and any group other than
        // the four named ones goes to TopCanvas.
        if (parent == null)
        {
            if (DlgGroup.Bottom == group)
            {
                parent = BottomCanvas;
            }
            else if (DlgGroup.CurBottom == group)
            {
                parent = CurBottomCanvas;
            }
            else if (group == DlgGroup.Normal)
            {
                parent = NormalCanvas;
            }
            else if (group == DlgGroup.Middle)
            {
                parent = MiddleCanvas;
            }
            else
            {
                parent = TopCanvas;
            }
        }

        GameObject go = null;
        if (dlgDic.TryGetValue(name, out go))
        {
            go.SetActive(true);
            Normalize(go, parent);
        }
        else
        {
            go = LoadDlg(name, parent);
            dlgDic[name] = go;
        }

        // The last sibling draws above the other dialogs on the same canvas.
        go.transform.SetAsLastSibling();

        // Runs on every show. Each label's current text is used as a localization key with itself
        // as the fallback, so text that is not a key stays as it is.
        SetTextInChildren(go);

        return go;
    }

    public void HideDlg(string name)
    {
        GameObject go = null;
        if (dlgDic.TryGetValue(name, out go))
        {
            // Only deactivates the dialog; the next ShowDlg reuses the cached instance.
            go.SetActive(false);
        }
    }

    public GameObject FindDlg(string name)
    {
        GameObject obj = null;
        dlgDic.TryGetValue(name, out obj);
        return obj;
    }

    public GameObject LoadDlg(string name, Transform parent)
    {
        // The prefab path is "Prefabs/" plus the name, so "Ctrl/BonusItem" loads
        // "Prefabs/Ctrl/BonusItem". A missing prefab returns null.
        GameObject obj = Resources.Load<GameObject>(path + name);
        if (null == obj)
        {
            return null;
        }

        GameObject newObj = GameObject.Instantiate(obj);
        newObj.name = name;
        newObj.SetActive(true);
        Normalize(newObj, parent);

        return newObj;
    }

    public void MoveToCanvas(string name, DlgGroup group)
    {
        Transform trans = null;
        if (DlgGroup.Bottom == group)
        {
            trans = BottomCanvas;
        }
        else if (DlgGroup.CurBottom == group)
        {
            trans = CurBottomCanvas;
        }
        else if (group == DlgGroup.Normal)
        {
            trans = NormalCanvas;
        }
        else if (group == DlgGroup.Middle)
        {
            trans = MiddleCanvas;
        }
        else
        {
            trans = TopCanvas;
        }

        // Only reparents the dialog; unlike ShowDlg, its local transform is not reset. An
        // unassigned canvas or an unknown name changes nothing.
        if (trans != null)
        {
            GameObject go = FindDlg(name);
            if (go != null)
            {
                go.transform.SetParent(trans);
            }
        }
    }

    void Normalize(GameObject go, Transform parent)
    {
        Transform trans = go.transform;
        trans.SetParent(parent);
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        // Only dialogs placed directly on a layer canvas are stretched. Zero anchoredPosition and
        // sizeDelta make the rect match its anchors, which fills the canvas when anchored to its
        // corners. Items under other parents keep their prefab size.
        if (parent == BottomCanvas || parent == CurBottomCanvas || parent == NormalCanvas || parent == MiddleCanvas || parent == TopCanvas)
        {
            RectTransform rt = trans.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
        }
    }

    public void SetTextInChildren(GameObject go)
    {
        foreach (var txt in go.transform.GetComponentsInChildren<Text>(true))
        {
            txt.text = LanguageMgr.Instance.GetText(txt.text, txt.text);
        }
    }
}
