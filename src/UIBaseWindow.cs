
/*
 * Window layer over UIViewBase that tracks whether the window is meant to be visible and toggles
 * its GameObject to match. SetShow records the flag and calls Show only when the object is not
 * already active in the hierarchy. When hiding, it calls this class's Hide before deactivating.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 基础窗口面板
/// </summary>
public class UIBaseWindow : UIViewBase
{

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public GameObject closeBtn;


    /// <summary>
    /// 弹框显示状态
    /// </summary>
    bool _isShow;

    public bool isShow
    {
        get
        {
            return _isShow;
        }
    }


    public override void OnShow()
    {
        base.OnShow();
    }

    /// <summary>
    /// 点击关闭按钮回调处理
    /// </summary>
    /// <param name="go"></param>
    public virtual void OnClose(GameObject go) { }


    /// <summary>
    /// 初始化位置
    /// </summary>
    public virtual void InitPosition()
    {                                      
        // Resets scale to 1 and centres the window on its parent's local origin.
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        this.transform.localPosition = Vector3.zero;
    }


    public virtual void SetIndex(int index)
    { }


    /// <summary>
    /// Declares a new Hide that hides UIViewBase.Hide. SetShow(false) therefore calls this empty
    /// method or a subclass override of it, not the base method that deactivates the object.
    /// </summary>
    public virtual void Hide()
    { }


    /// <summary>
    /// 当前窗口是否对用户可见
    /// </summary>
    /// <param name="isShow"></param>
    public void SetShow(bool isShow)
    {
        this._isShow = isShow;
        if (isShow)
        {
            if(!this.gameObject.activeInHierarchy)
            {
                Show();
            }
            // Runs even after Show, which already activates the object, so the object ends up
            // active either way.
            this.gameObject.SetActive(true);
        }
        else
        {
            Hide();
            this.gameObject.SetActive(false);
        }
    }




    public Dictionary<string, GameObject> copyGameObj = new Dictionary<string, GameObject>();

}
