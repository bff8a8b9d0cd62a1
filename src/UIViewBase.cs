
/*
 * Base component for UI views that finds child objects by path, attaches view or tool components
 * to them, and wires pointer click and drag callbacks through EventTriggerListener. The Swap
 * helpers route through SwapChild, which logs and returns null for a missing child, so the getters
 * built on it throw on a bad name. Each click handler is wrapped in a lambda, and the wrapper is
 * stored in clickWrappers under its object and action. RemoveClickListener uses that store to find
 * the exact delegate that was added. Drag listeners are not recorded and stay until a trigger's
 * listeners are cleared.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIViewBase : MonoBehaviour
{

    /// <summary>
    /// Set by SetParent, which SwapView calls on each child view it returns.
    /// </summary>
    public UIViewBase parentClass = null;

    /// <summary>
    /// Holds each trigger that got a click wrapper from AddClickListener. Because it is a set,
    /// repeated registrations on one object add it once.
    /// </summary>
    private HashSet<EventTriggerListener> Listeners = new HashSet<EventTriggerListener>();

    /// <summary>
    /// Click wrappers registered per object and action, so a handler can be removed again.
    /// </summary>
    private Dictionary<(GameObject, Action), List<UnityAction<PointerEventData>>> clickWrappers = new Dictionary<(GameObject, Action), List<UnityAction<PointerEventData>>>();

    /// <summary>
    /// 显示
    /// </summary>
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// 设置当前的父级
    /// </summary>
    /// <param name="parent"></param>
    public virtual void SetParent(UIViewBase parent)
    {
        parentClass = parent;
    }


    public virtual void OnShow()
    { }


    /// <summary>
    /// 释放事件
    /// </summary>
    public virtual void OnDestroy()
    {
        // Clears only the trigger on this view's own GameObject. Triggers on child objects keep
        // their handlers, and clickWrappers is left as it is.
        EventTriggerListener eventTriggerListener = this.gameObject.GetComponent<EventTriggerListener>();
        if (eventTriggerListener != null)
        {
            eventTriggerListener.onPointerClick.RemoveAllListeners();
            eventTriggerListener.onDrag.RemoveAllListeners();
            eventTriggerListener.onBeginDrag.RemoveAllListeners();
            eventTriggerListener.onEndDrag.RemoveAllListeners();
        }
    }

    /// <summary>
    /// 添加子类事件
    /// </summary>
    /// <param name="e"></param>
    public virtual void AddEventListener(string e) { }




    #region 直接获取子节点特定的组件

    /// <summary>
    /// 存在子节点
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool HasChild(string name)
    {
        // transform.Find accepts a slash-separated path relative to this view, such as
        // "Panel/Title".
        return transform.Find(name) != null;
    }

    /// <summary>
    /// 获取子节点的RectTransform组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public RectTransform SwapRectTransform(string name)
    {
        // Like the other Swap getters, this throws NullReferenceException when SwapChild returns
        // null, after the error has been logged.
        return SwapChild(name).GetComponent<RectTransform>();
    }


    /// <summary>
    /// 主动获取和添加脚本
    /// </summary>
    public T SwapView<T>(string name) where T : UIViewBase
    {
        // Reuses an existing T or adds one. OnShow is called before SetParent, so OnShow overrides
        // run while parentClass is still unset or holds its previous value.
        GameObject go = SwapChild(name);
        T ui = go.GetComponent<T>();
        if (ui == null)
        {
            ui = go.AddComponent<T>();
        }
        ui.OnShow();
        ui.SetParent(this);
        return ui;
    }

    public T SwapView<T>(GameObject go) where T : UIViewBase
    {
        // Same steps as the name overload, on a given object that must not be null.
        T ui = go.GetComponent<T>();
        if (ui == null)
        {
            ui = go.AddComponent<T>();
        }
        ui.OnShow();
        ui.SetParent(this);
        return ui;
    }

    public T SwapTool<T>(string name) where T : MonoBehaviour
    {
        GameObject go = SwapChild(name);
        T tool = go.GetComponent<T>();
        if (tool == null)
        {
            tool = go.AddComponent<T>();
        }
        return tool;
    }

    public T SwapTool<T>(GameObject go) where T : MonoBehaviour
    {
        // Unlike the name overload, this always adds a new T, even when go already has one.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// 获取子节点
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public GameObject SwapChild(string name)
    {
        Transform tf = transform.Find(name);
        if (tf == null)
        {
            Debug.LogError("child is not find, name:" + name);
            return null;
        }
        return tf.gameObject;
    }

    /// <summary>
    /// 获取子节点HorizontalLayoutGroup组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public HorizontalLayoutGroup SwapHLayoutGroup(string name)
    {
        return SwapChild(name).GetComponent<HorizontalLayoutGroup>();
    }

    /// <summary>
    /// 获取子节点VerticalLayoutGroup组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public VerticalLayoutGroup SwapVLayoutGroup(string name)
    {
        return SwapChild(name).GetComponent<VerticalLayoutGroup>();
    }

    /// <summary>
    /// 获取子节点Button组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Button SwapButton(string name)
    {
        return SwapChild(name).GetComponent<Button>();
    }

    /// <summary>
    /// 获取子节点RawImage组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public RawImage SwapRawImage(string name)
    {
        return SwapChild(name).GetComponent<RawImage>();
    }

    public InputField SwapInputField(string name)
    {
        return SwapChild(name).GetComponent<InputField>();
    }

    /// <summary>
    /// 获取子节点Text组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Text SwapText(string name)
    {
        return SwapChild(name).GetComponent<Text>();
    }

    /// <summary>
    /// 获取子节点Slider组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Slider SwapSlider(string name)
    {
        return SwapChild(name).GetComponent<Slider>();
    }

    /// <summary>
    /// 获取子节点ToggleGroup组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public ToggleGroup SwapToggleGroup(string name)
    {
        return SwapChild(name).GetComponent<ToggleGroup>();
    }

    /// <summary>
    /// 获取子节点Toggle组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Toggle SwapToggle(string name)
    {
        return SwapChild(name).GetComponent<Toggle>();
    }


    /// <summary>
    /// 获取子节点image组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Image SwapImage(string name)
    {
        return SwapChild(name).GetComponent<Image>();
    }



    public void RemoveAllChild(GameObject obj)
    {
        if (obj != null && obj.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays constant and the
            // loop reaches every child. The children remain in the hierarchy until then.
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Destroy(obj.transform.GetChild(i).gameObject);
            }
        }
    }
    #endregion

    /// <summary>
    /// 销毁
    /// </summary>
    public virtual void Destroy()
    {
        // Resolves to the static Object.Destroy, because this parameterless method cannot take
        // gameObject. The object is removed at the end of the frame.
        Destroy(gameObject);
    }




    #region 事件管理

    /// <summary>
    /// 接受子类push的方法
    /// </summary>
    /// <param name="e">消息key</param>
    /// <param name="dt">消息value</param>
    public void DispatchEvent(string e, object dt)
    {
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    /// <param name="e"></param>
    public void RemoveEventListener(string e)
    {
    }

    #endregion


    #region 事件注册click



    /// <summary>
    /// Each call adds a new wrapper, so registering the same action twice makes it fire twice per
    /// click. The key uses delegate equality, so removal needs an action equal to the one passed
    /// here.
    /// </summary>
    public virtual void AddClickListener(GameObject btn, Action action)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(btn);
        UnityAction<PointerEventData> wrapper = (PointerEventData data) => {
                action();
            };
        eventTrigger.onPointerClick.AddListener(wrapper);
        // Wrappers are kept in a list per key so duplicates can be removed one at a time.
        if (!clickWrappers.TryGetValue((btn, action), out List<UnityAction<PointerEventData>> wrappers))
        {
            wrappers = new List<UnityAction<PointerEventData>>();
            clickWrappers[(btn, action)] = wrappers;
        }
        wrappers.Add(wrapper);
        Listeners.Add(eventTrigger);
    }

    public void RemoveClickListener(GameObject btn, Action action)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(btn);
        // Does nothing when the object and action pair was never added.
        if (clickWrappers.TryGetValue((btn, action), out List<UnityAction<PointerEventData>> wrappers) && wrappers.Count > 0)
        {
            // Removes the most recently added wrapper. After two adds and one remove, the action
            // still fires once per click.
            UnityAction<PointerEventData> wrapper = wrappers[wrappers.Count - 1];
            wrappers.RemoveAt(wrappers.Count - 1);
            if (wrappers.Count == 0)
            {
                clickWrappers.Remove((btn, action));
            }
            // If ClickListenerInit already cleared the trigger, this removal finds nothing, but
            // the stored entry has still been popped.
            eventTrigger.onPointerClick.RemoveListener(wrapper);
        }
    }

    /// <summary>
    /// Each call adds an unrecorded lambda that also passes obj, so one handler can tell which
    /// object is dragged. Only clearing the trigger's onBeginDrag removes it.
    /// </summary>
    public void AddBegDraginListener(GameObject obj, Action<PointerEventData, GameObject> action)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(obj);
        eventTrigger.onBeginDrag.AddListener(
           (PointerEventData data) =>
           {
               action(data, obj);
           }
       );
    }

    /// <summary>
    /// Same pattern as the begin-drag registration, on onDrag. It fires for every drag movement and
    /// cannot be removed singly.
    /// </summary>
    public void AddOnDragListener(GameObject obj, Action<PointerEventData, GameObject> action)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(obj);
        eventTrigger.onDrag.AddListener(
           (PointerEventData data) =>
           {
               action(data, obj);
           }
       );
    }

    public void AddEndDragListener(GameObject obj, Action<PointerEventData, GameObject> action)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(obj);
        // Same pattern on onEndDrag. Repeated calls stack handlers.
        eventTrigger.onEndDrag.AddListener(
           (PointerEventData data) =>
           {
               action(data, obj);
           }
       );
    }

    /// <summary>
    /// Removes every click listener on btn, including ones from AddClickListener. Their
    /// clickWrappers entries and the Listeners set are left untouched.
    /// </summary>
    public void ClickListenerInit(GameObject btn)
    {
        EventTriggerListener eventTrigger = EventTriggerListener.Get(btn);
        eventTrigger.onPointerClick.RemoveAllListeners();
    }

    #endregion
}
