using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A SpriteDrag with targets: while it is dragged (and may be) with its position over an enabled
/// one of cols, m_OnHover is raised each frame.
/// </summary>
public class SpriteCollisionTriggerTool : MonoBehaviour
{
    public Collider2D[] cols = new Collider2D[0];
    public UnityEvent<SpriteCollisionTriggerTool> m_OnHover = new UnityEvent<SpriteCollisionTriggerTool>();

    SpriteDrag m_drag;
    bool m_isDragging;

    void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += drag => m_isDragging = true;
    }

    void Update()
    {
        if (!m_isDragging) return;
        if (!Input.GetMouseButton(0) || !m_drag.enabled || !m_drag.canDrag)
        {
            m_isDragging = false;
            return;
        }
        Vector2 point = transform.position;
        foreach (Collider2D col in cols)
        {
            if (col != null && col.enabled && col.OverlapPoint(point))
            {
                m_OnHover.Invoke(this);
                return;
            }
        }
    }
}
