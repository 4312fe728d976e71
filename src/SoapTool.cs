/*
 * A foam tool that also scrubs dirt. Each drag step adds foam and then checks whether the tool is
 * done. It finishes only when foam covers 80% of the points and the dirt layer is empty; dirt
 * within clearRadius of the trigger point is destroyed along the way. After the return tween it
 * hands over to the face towel through SoapToolFinish.
 */
using UnityEngine;

public class SoapTool : FoamToolNoHand
{
    public Transform dirtyLayer;
    /// <summary>
    /// Compared with world positions in RemoveDirtys.
    /// </summary>
    public float clearRadius = 0.2f;

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // Runs once per drag step, as well as after each foam that AddFoam places.
        CheckToolDone();
    }

    private bool RemoveDirtys()
    {
        Vector2 pos = m_drag.triggerPos.position;
        for (int i = 0; i < dirtyLayer.childCount; i++)
        {
            Transform dirty = dirtyLayer.GetChild(i);
            if (Vector2.Distance(pos, dirty.position) < clearRadius)
            {
                Destroy(dirty.gameObject);
            }
        }
        // Destroy takes effect at the end of the frame, so dirt destroyed in this call still
        // counts. The layer reads empty only on a later call.
        if (dirtyLayer.childCount == 0)
        {
            return true;
        }
        return false;
    }

    public override void CheckToolDone()
    {
        int foamsCount = foamZonePoints.Count;
        // The && short-circuits, so dirt is scrubbed only once foam coverage reaches 80%.
        if (foamsDictionary.Count >= foamsCount * 0.8f && RemoveDirtys())
        {
            FinishTool();
            m_drag.OnTweenOverAction -= OnToolBack;
            m_drag.OnTweenOverAction += OnToolBack;
        }
    }

    public override void OnToolBack(UGUIDrag drag)
    {
        m_drag.OnTweenOverAction -= OnToolBack;
        PrinceMakeUpPageManager.Inatance.uiController.SoapToolFinish();
    }
}
