using UnityEngine;

/// <summary>
/// Receives the start, moves and end of a drag.
/// </summary>
public interface IEventHandler
{
    void OnDragStarted(Vector3 pt);
    void OnDragging(Vector3 from, Vector3 now);
    void DoDragEnded(Vector3 from, Vector3 to);
}
