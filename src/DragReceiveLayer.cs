/*
 * Drag target that forwards only in-progress drag positions, as 2D points with z dropped, to an
 * optional callback. The start and end of a drag are ignored.
 */
using UnityEngine;
using System;

public class DragReceiveLayer : MonoBehaviour, IEventHandler
{
    public Action<Vector2> Action_OnDraggingIcon;

    public void OnDragStarted(Vector3 pt)
    {
    }

    public void OnDragging(Vector3 from, Vector3 now)
    {
        if (Action_OnDraggingIcon != null)
            Action_OnDraggingIcon((Vector2)now);
    }

    public void DoDragEnded(Vector3 from, Vector3 to)
    {

    }

}
