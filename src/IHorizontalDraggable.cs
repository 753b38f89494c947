using UnityEngine;

/// <summary>
/// A screen that follows a horizontal swipe (HorizontalBrowserInput passes the drag offset).
/// </summary>
public interface IHorizontalDraggable
{
    void UpdateOffset(Vector3 offset);
}
