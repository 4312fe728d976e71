/*
 * Keeps a draggable stick inside a zone by clamping its drag target after each drag move.
 */
using UnityEngine;

public class StickTool : CollisionTriggerTool
{
    public Collider2D dragZone;
    protected override void Start()
    {
        base.Start();
        m_drag.OnDragTargetMoveAction += OnDragMove;
    }

    /// <summary>
    /// Clamps only x and y to the zone's world-space bounds, leaving z; without a dragZone the move
    /// is left as is.
    /// </summary>
    protected virtual void OnDragMove(UGUIDrag drag)
    {
        if (dragZone)
        {
            Vector3 dragTargetPos = m_drag.dragTarget.position;
            Bounds bounds = dragZone.bounds;
            dragTargetPos.x = Mathf.Clamp(dragTargetPos.x, bounds.min.x, bounds.max.x);
            dragTargetPos.y = Mathf.Clamp(dragTargetPos.y, bounds.min.y, bounds.max.y);
            m_drag.dragTarget.position = dragTargetPos;
            Debug.Log("限制后：***" + dragTargetPos);
        }
    }
}
