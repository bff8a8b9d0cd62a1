/*
 * Receives drops from the event system and passes the dragged object to onBatHeroDrop.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DropCtrl : MonoBehaviour, IDropHandler
{
    public Action<GameObject> onBatHeroDrop;

    public void OnDrop(PointerEventData eventData)
    {
        GameObject go = eventData.pointerDrag.gameObject;
        if (null == go) return;
        onBatHeroDrop?.Invoke(go);
    }
}
