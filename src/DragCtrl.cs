/*
 * Makes a UI element draggable. On begin drag it stops blocking raycasts and moves to last
 * sibling, during the drag it follows the pointer, and at the end it blocks raycasts again. Each
 * stage invokes its optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(CanvasGroup), typeof(GraphicRaycaster))]
public class DragCtrl : MonoBehaviour
{
    private Transform trans;
    private RectTransform rt;
    private CanvasGroup cg;
    private GraphicRaycaster gr;

    //开始拖拽执行
    public Action onBeginDrag = null;
    //拖拽过程中执行
    public Action onDrag = null;
    //拖拽结束时执行
    public Action onEndDrag = null;

    private void Awake()
    {
        trans = this.transform;
        rt = GetComponent<RectTransform>();
        cg = this.gameObject.GetComponent<CanvasGroup>();
        gr = this.gameObject.GetComponent<GraphicRaycaster>();

        //开始拖拽
        EventTriggerListener.Get(this.gameObject).onBeginDrag.AddListener((d) =>
        {
            // Turning raycast blocking off lets the pointer reach objects beneath the dragged one,
            // so a drop handler such as DropCtrl can receive the drop.
            cg.blocksRaycasts = false;
            trans.SetAsLastSibling();
            onBeginDrag?.Invoke();
        });

        //拖拽过程中
        EventTriggerListener.Get(this.gameObject).onDrag.AddListener((d) =>
        {
            Vector3 pos;
            // The pointer is projected onto the element's plane; if that fails, the element stays
            // put and onDrag is not invoked.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, d.position, d.pressEventCamera, out pos))
            {
                rt.transform.position = pos;
                onDrag?.Invoke();
            }
        });

        //拖拽结束
        EventTriggerListener.Get(this.gameObject).onEndDrag.AddListener((d) =>
        {
            cg.blocksRaycasts = true;
            onEndDrag?.Invoke();
        });
    }
}
