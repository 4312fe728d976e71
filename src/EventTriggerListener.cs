/*
 * Keeps at most one click relay per GameObject and passes each pointer click, with the object and
 * event data, to every handler on OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Click callbacks added from code: EventTriggerListener.Get(go).OnClick += handler.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go, PointerEventData eventData);
    public VoidDelegate OnClick;

    public static EventTriggerListener Get(GameObject go)
    {
        // Reusing the existing component means repeated Get calls add handlers to the same
        // delegate.
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null) OnClick(gameObject, eventData);
    }
}
