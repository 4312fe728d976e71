using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A world sprite dragged with the mouse from its Collider2D; on release it goes back to where it
/// was first picked up (or is destroyed). canDrag false stops it where it is.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    public enum DragBackEffect { Back, Destroy }

    public bool canDrag = true;
    public DragBackEffect backEffect = DragBackEffect.Back;
    public Action<SpriteDrag> OnBeginDragAction;

    // One sprite at a time follows the mouse.
    static SpriteDrag s_dragging;

    Collider2D m_col;
    bool m_hasStartPos;
    Vector3 m_startPos;
    Vector3 m_offset;

    void Start()
    {
        m_col = GetComponent<Collider2D>();
        m_startPos = transform.localPosition;
    }

    void Update()
    {
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (s_dragging == null && canDrag && Input.GetMouseButtonDown(0)
            && m_col && m_col.enabled && m_col.OverlapPoint(mouse))
        {
            s_dragging = this;
            if (!m_hasStartPos)
            {
                m_hasStartPos = true;
                m_startPos = transform.localPosition;
            }
            transform.DOKill();
            m_offset = transform.position - mouse;
            if (OnBeginDragAction != null) OnBeginDragAction(this);
        }
        if (s_dragging != this) return;
        if (!Input.GetMouseButton(0))
        {
            s_dragging = null;
            if (canDrag) BackPosition();
        }
        else if (canDrag)
        {
            transform.position = new Vector3(mouse.x + m_offset.x, mouse.y + m_offset.y, transform.position.z);
        }
    }

    void OnDisable()
    {
        if (s_dragging == this) s_dragging = null;
    }

    public void BackPosition()
    {
        if (s_dragging == this) s_dragging = null;
        if (backEffect == DragBackEffect.Destroy)
        {
            Destroy(gameObject);
            return;
        }
        transform.DOKill();
        transform.DOLocalMove(m_startPos, 0.3f);
    }
}
