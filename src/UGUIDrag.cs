using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI tool dragged by the pointer: dragTarget follows it in world space, and once the drag ends
/// it tweens back to where it was first picked up (or shrinks away and is destroyed, with
/// DragBackEffect.Destroy).
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum DragBackEffect { Back, Destroy }

    public Transform dragTarget;
    // The point that touches targets (CollisionTriggerTool); the drag target itself when unset.
    public Transform triggerPos;
    public DragBackEffect backEffect = DragBackEffect.Back;

    public Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public Action<UGUIDrag, PointerEventData> OnDragAction;
    public Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public Action<UGUIDrag> OnTweenOverAction;
    public Action<UGUIDrag> OnDragTargetMoveAction;

    bool m_isDragging;
    bool m_isBacking;
    bool m_hasStartPos;
    Vector3 m_startPos;

    void Awake()
    {
        if (dragTarget == null) dragTarget = transform;
        if (triggerPos == null) triggerPos = dragTarget;
        m_startPos = dragTarget.localPosition;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled || m_isDragging) return;
        // The home place is taken on the first pick-up, once the bars and popups have settled.
        if (!m_hasStartPos)
        {
            m_hasStartPos = true;
            m_startPos = dragTarget.localPosition;
        }
        if (m_isBacking)
        {
            m_isBacking = false;
            dragTarget.DOKill();
        }
        m_isDragging = true;
        if (OnBeginDragAction != null) OnBeginDragAction(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!enabled || !m_isDragging) return;
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = dragTarget.position.z;
        dragTarget.position = pos;
        if (OnDragTargetMoveAction != null) OnDragTargetMoveAction(this);
        if (OnDragAction != null) OnDragAction(this, eventData);
    }

    // Also ends a drag from code (null data); a disabled drag ends without going back, as the
    // caller is animating the tool.
    public void OnEndDrag(PointerEventData eventData = null)
    {
        if (!m_isDragging) return;
        EndDrag(eventData);
        if (enabled) BackPosition();
    }

    void EndDrag(PointerEventData eventData)
    {
        m_isDragging = false;
        if (OnEndDragAction != null) OnEndDragAction(this, eventData);
    }

    // Ends the current drag, if any: the rest of that gesture is ignored.
    public void BackPosition()
    {
        if (m_isDragging) EndDrag(null);
        dragTarget.DOKill();
        // The Destroy effect shrinks the tool away first, so tweens begun on its parts with this
        // call (a poured bottle's cap going back) still end.
        if (backEffect == DragBackEffect.Destroy)
        {
            enabled = false;
            dragTarget.DOScale(0, 0.5f).OnComplete(() =>
            {
                if (OnTweenOverAction != null) OnTweenOverAction(this);
                Destroy(gameObject);
            });
            return;
        }
        m_isBacking = true;
        dragTarget.DOLocalMove(m_startPos, 0.5f).OnComplete(() =>
        {
            m_isBacking = false;
            if (OnTweenOverAction != null) OnTweenOverAction(this);
        });
    }
}
