using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raises plain delegates for the pointer events of the GameObject it is on (down, up, click,
/// deselect). Get adds one to the object if it has none.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDeselectHandler
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onDown;
    public VoidDelegate onUp;
    public VoidDelegate onClick;
    public VoidDelegate onDeselect;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (onDeselect != null)
        {
            onDeselect(gameObject);
        }
    }
}
