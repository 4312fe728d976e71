using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A dragged tool with targets: every frame of a drag, the first enabled target under the drag's
/// triggerPos becomes currentCollider and m_OnToolHover is raised (the scene wires it to the
/// views' On...Hover handlers).
/// </summary>
public class CollisionTriggerTool : BaseTool
{
    [Header("Collision Targets")]
    public Transform collidersContainer;
    public Collider2D[] colliders = new Collider2D[0];
    // Hint arrows, named after their targets.
    public Transform indicators;
    public ParticleSystem hoverParticle;
    [HideInInspector] public Collider2D currentCollider;
    public UnityEvent<CollisionTriggerTool> m_OnToolHover = new UnityEvent<CollisionTriggerTool>();

    bool m_isDragging;
    bool m_dragOff;

    protected override void Start()
    {
        base.Start();
        if (collidersContainer) UpdateContainer();
    }

    // Refreshes the targets from the container (disabled ones included), or drops destroyed ones.
    public void UpdateContainer()
    {
        if (collidersContainer) colliders = collidersContainer.GetComponentsInChildren<Collider2D>(true);
        else colliders = Array.FindAll(colliders, c => c != null);
    }

    void Update()
    {
        if (!m_isDragging || m_drag == null || !m_drag.enabled) return;
        Vector2 point = m_drag.triggerPos.position;
        foreach (Collider2D col in colliders)
        {
            if (col != null && col.enabled && col.gameObject.activeInHierarchy && col.OverlapPoint(point))
            {
                currentCollider = col;
                m_OnToolHover.Invoke(this);
                return;
            }
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        m_isDragging = true;
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        m_isDragging = false;
    }

    // Turned off, the tool neither follows the pointer nor hovers until turned on again or back
    // home.
    public void SetDragEnable(bool enable)
    {
        m_dragOff = !enable;
        if (drager) drager.enabled = enable;
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (m_dragOff) SetDragEnable(true);
    }

    public void removeIndicator(string name)
    {
        if (!indicators) return;
        Transform indicator = indicators.Find(name);
        if (indicator) indicator.gameObject.SetActive(false);
    }

    public void removeIndicators()
    {
        if (!indicators) return;
        for (int i = 0; i < indicators.childCount; i++)
        {
            indicators.GetChild(i).gameObject.SetActive(false);
        }
    }
}
