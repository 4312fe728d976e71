/*
 * Works as a shower that rinses foam off: while dragged it plays a particle effect and strips foam
 * from every FoamTool in foamTools around the drag trigger point. Starting a drag puts away any
 * selected FoamTool, and the tool finishes once every foam tool is empty and the level controller
 * reports a foam tool as finished, fading in the water layer.
 */
using UnityEngine;

public class FoamCleanTool : BaseTool
{
    [Space]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;
    public FoamToolNoHand[] foamTools;
    public float clearRadius = 0.3f;
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (showerParticle)
            showerParticle.Play();
        FoamTool.DisableCurrentFoamTool();
        m_OnToolStart.Invoke();

    }
    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        for (int i = 0; i < foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
        }
        // allCleared is true only when each FoamTool's dictionary is empty, which also holds for a
        // tool that never received foam.
        bool allCleared = RemoveFoams();
        for (int i = 0; i < foamTools.Length; i++) {
            if (allCleared && this.transform.root.GetComponent<LevelUIController>().isToolFinished(foamTools[i].name)) {
                HairRestorePageManager.Instance.pageViewController.FadeWater(1,1.5f);
                HairRestorePageManager.Instance.pageViewController.WaterLayerColliderEnable();
                FinishTool();
            }
        }
    }
    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        m_OnToolEnd.Invoke();
    }
    /// <summary>
    /// Particles stop when the tool's return tween ends, not on release.
    /// </summary>
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (showerParticle)
            showerParticle.Stop();
    }
    /// <summary>
    /// Clears foam within clearRadius of the trigger on each tool and reports whether all are
    /// empty; an empty foamTools array yields true.
    /// </summary>
    protected bool RemoveFoams()
    {
        bool result = true;
        for (int i = 0; i < foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
            if (!foamTools[i].isCleared())
            {
                result = false;
            }
        }
        return result;
    }
    public override void ResetStatus()
    {
    }
    public override void InitStatus()
    {
    }
}
