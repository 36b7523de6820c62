/*
 * Turns UI pointer down and up events into screen-position events for other code to subscribe to.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameplayClickablePanel : FrimaEngine.UIScreen
{
    public event System.Action<Vector2> OnMouseDown;
    public event System.Action<Vector2> OnMouseUp;

    /// <summary>
    /// Casts to PointerEventData to read the screen position; nothing is raised when no listener is
    /// attached.
    /// </summary>
    public void OnClick(BaseEventData aData)
    {
        if (OnMouseDown != null)
        {
            OnMouseDown((aData as PointerEventData).position);
        }
    }

    public void OnClickUp(BaseEventData aData)
    {
        if (OnMouseUp != null)
        {
            OnMouseUp((aData as PointerEventData).position);
        }
    }
}
