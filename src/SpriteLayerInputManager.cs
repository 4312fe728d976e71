using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Taps on world sprites: a mouse press over an enabled Collider2D raises onTouch with that object,
/// unless the block layer is up (as the UI over them would take the tap).
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    // Wired by the scene (the map: MapPageViewController.OnClick).
    public UnityEvent<TouchEvent> onTouch = new UnityEvent<TouchEvent>();

    void Update()
    {
        if (!Input.GetMouseButtonDown(0) || BlockLayer.isShowing) return;
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D hit = Physics2D.OverlapPoint(point);
        if (hit != null && hit.enabled)
        {
            onTouch.Invoke(new TouchEvent { pointerOnObject = hit.gameObject });
        }
    }
}
