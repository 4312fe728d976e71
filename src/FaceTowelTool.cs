/*
 * Wipes foam off a set of foam tools while this tool is dragged. Starting the drag plays the
 * shower particle, calls FoamTool.DisableCurrentFoamTool and raises the start event. Each drag
 * step clears foam near the drag trigger point on every listed foam tool, then finishes the tool
 * once all of them are empty. The particle keeps playing after release and stops only when the
 * drag's return tween ends.
 */
using UnityEngine;

public class FaceTowelTool : BaseTool
{
    [Space]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;
    public FoamToolNoHand[] foamTools;
    /// <summary>
    /// Compared with distances in each foam container's local space, because RemoveFoam converts
    /// the trigger point into that space first.
    /// </summary>
    public float clearRadius = 0.3f;

    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (showerParticle)
        {
            showerParticle.Play();
        }
        FoamTool.DisableCurrentFoamTool();
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        for(int i =0;i< foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
        }
        bool result = RemoveFoams();
        // Finishing needs both: every foam tool empty, and a foam tool whose name the root's
        // LevelUIController reports as finished. FinishTool is called once for each such tool.
        for (int i = 0; i < foamTools.Length; i++)
        {
            if (result
                && transform.root.GetComponent<LevelUIController>().isToolFinished(foamTools[i].name))
            {
                FinishTool();
            }
        }
        
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        m_OnToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (showerParticle)
        {
            showerParticle.Stop();
        }
    }

    protected bool RemoveFoams()
    {
        // Starts true, so an empty foamTools array counts as cleared.
        bool clearAll = true;
        for (int i = 0; i < foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
            if (!foamTools[i].isCleared())
            {
                clearAll = false;
            }
        }
        return clearAll;
    }

    public override void ResetStatus()
    {

    }

    public override void InitStatus()
    {

    }
}
