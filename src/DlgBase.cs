/*
 * Base dialog behaviour that shows and hides through a CanvasGroup's alpha and raycast blocking,
 * so the object stays active.
 */
using UnityEngine;

public class DlgBase : MonoBehaviour
{
    CanvasGroup cg;
    Transform trans;

    protected virtual void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        trans = GetComponent<Transform>();
    }

    public virtual void Show()
    {
        if (cg != null)
        {
            cg.alpha = 1f;
            cg.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Without a CanvasGroup, hiding falls back to deactivating the object through Close.
    /// </summary>
    public virtual void Hide()
    {
        if (cg != null)
        {
            cg.alpha = 0f;
            cg.blocksRaycasts = false;
        }
        else
        {
            Close();
        }
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}
