/*
 * Once its SpriteDrag starts a drag, checks each frame while the button is held and the drag is
 * enabled and allowed, raising m_OnDrag only when the position has moved since the previous frame
 * and lies inside dragZone.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A SpriteDrag moved inside dragZone: each frame it moves there during a drag, m_OnDrag is raised.
/// </summary>
public class SpriteDragTool : MonoBehaviour
{
    public Collider2D dragZone;
    public UnityEvent<SpriteDragTool> m_OnDrag = new UnityEvent<SpriteDragTool>();

    SpriteDrag m_drag;
    bool m_isDragging;
    Vector3 m_lastPos;

    void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += drag =>
        {
            m_isDragging = true;
            m_lastPos = transform.position;
        };
    }

    void Update()
    {
        if (!m_isDragging) return;
        if (!Input.GetMouseButton(0) || !m_drag.enabled || !m_drag.canDrag)
        {
            m_isDragging = false;
            return;
        }
        Vector3 pos = transform.position;
        if (pos != m_lastPos && dragZone.OverlapPoint(pos))
        {
            m_OnDrag.Invoke(this);
        }
        // Stored even outside the zone, so only real movement counts once the tool comes back in.
        m_lastPos = pos;
    }
}
