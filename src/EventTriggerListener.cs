/*
 * Each EventTrigger pointer override passes its event data to the matching public UnityEvent, so
 * code can add listeners at run time with AddListener rather than filling in EventTrigger entries.
 * Get returns the object's existing listener or adds one, so repeated calls share one component
 * and its listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Passes the pointer events of its object on to listeners; Get adds it to an object once.
/// </summary>
public class EventTriggerListener : EventTrigger
{
    /// <summary>
    /// A non-generic subclass marked Serializable is what lets Unity serialize a field of the
    /// generic UnityEvent type.
    /// </summary>
    [Serializable]
    public class PointerEvent : UnityEvent<PointerEventData> { }

    public PointerEvent onPointerClick = new PointerEvent();
    public PointerEvent onPointerDown = new PointerEvent();
    public PointerEvent onPointerUp = new PointerEvent();
    public PointerEvent onBeginDrag = new PointerEvent();
    public PointerEvent onDrag = new PointerEvent();
    public PointerEvent onEndDrag = new PointerEvent();

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData) { onPointerClick.Invoke(eventData); }
    public override void OnPointerDown(PointerEventData eventData) { onPointerDown.Invoke(eventData); }
    public override void OnPointerUp(PointerEventData eventData) { onPointerUp.Invoke(eventData); }
    public override void OnBeginDrag(PointerEventData eventData) { onBeginDrag.Invoke(eventData); }
    public override void OnDrag(PointerEventData eventData) { onDrag.Invoke(eventData); }
    public override void OnEndDrag(PointerEventData eventData) { onEndDrag.Invoke(eventData); }
}
