/*
 * Reacts to tool hovers in the make-up scene. Comb hovers advance the hair in steps, duster hovers
 * fade dirt, and cloth hovers swap the clothes. The tie hover opens a popup. After preload two
 * skeleton slots are hidden behind a sprite hair, and the last comb step removes that sprite and
 * shows the slots.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class PrinceMakeUpPageViewController : BaseView
{
    public Transform tieLayer;
    public SpriteRenderer hair;
    public Transform cloth;
    public SkeletonAnimation skeletonAnimation;
    public ParticleSystem clothReplayceParticle;
    public GameObject clothTie;

    /// <summary>
    /// Comb hover calls since the last step; reset at 70.
    /// </summary>
    private int m_combHoverCount = 0;
    private int hairIndex = 0;
    private int m_dirtyCount = 0;

    private string[] slotNames = new string[] { "fa22", "fa1" };
    private string[] clothSlotNames = new string[] {"ku R1", "ku R2", "ku L1", "ku L2" };

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        ShowSlot(slotNames, false);
        hair.sprite = loadedSprite["PrinceMakeUp/Hair/hair1.png"];
    }

    public void OnCombToolHover(CollisionTriggerTool tool)
    {
        m_combHoverCount++;
        // Every 70 hover calls make one step, 140 in all. The first step swaps in hair2.png; the
        // second removes the sprite hair, shows the slots and finishes the tool.
        if (m_combHoverCount == 70)
        {
            hairIndex++;
            m_combHoverCount = 0;
            ParticleManager.ParticlePlay("StepParticle", transform, hair.transform.position);
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            if(hairIndex == 1)
            {
                StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "PrinceMakeUp/Hair/hair2.png", 
                    hair.gameObject));
            }
            else
            {
                tool.removeIndicator(tool.currentCollider.name);
                // Destroyed immediately so the collider is already gone when UpdateContainer runs.
                DestroyImmediate(tool.currentCollider);
                tool.UpdateContainer();
                Destroy(hair.gameObject);
                ShowSlot(slotNames, true);
                tool.FinishTool();
            }         
        }
    }

    public void OnTieToolHover(CollisionTriggerTool tool)
    {
        tool.drager.OnEndDrag(null);
        ShowTiePopup(tool.transform);
    }

    public void ShowTiePopup(Transform tool)
    {
        BasePopUp.Show<TiePopup>("TiePopup", tool);
    }

    public void OnDusterToolHover(CollisionTriggerTool tool)
    {
        SpriteRenderer dirtys = tool.currentCollider.GetComponent<SpriteRenderer>();
        Color color = dirtys.color;
        // Alpha drops 0.04 per hover call; from 1 it takes 23 calls to fall below 0.1, reaching
        // 0.08.
        color.a -= 0.04f;
        dirtys.color = color;
        if (color.a < 0.1f)
        {
            Destroy(dirtys.gameObject);
            tool.removeIndicator(tool.currentCollider.gameObject.name);
            m_dirtyCount++;
            // The tool finishes when the sixth dirt is removed.
            if(m_dirtyCount == 6)
            {
                tool.FinishTool();
                tool.startDragVoicePath = null;
            }
        }
    }

    public void OnClothToolHover(CollisionTriggerTool tool)
    {
        // The clothSlotNames slots are hidden before the new cloth sprite loads.
        ShowSlot(clothSlotNames, false);
        tool.removeIndicator(tool.currentCollider.gameObject.name);
        tool.drager.BackPosition();
        ChangeCloth(1);
    }

    public void ChangeCloth(int index)
    {
        // The tie object is hidden whenever the cloth changes.
        if (clothTie.activeSelf)
        {
            clothTie.SetActive(false);
        }
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,
            "PrinceMakeUp/Clothes/clothes" + index + ".png", cloth.gameObject));
        clothReplayceParticle.Play();
    
    }

    private void ShowSlot(string[] slotNames, bool visible)
    {
        foreach (string slotName in slotNames)
        {
            Slot slot = skeletonAnimation.skeleton.FindSlot(slotName);
            if(slot != null)
            {
                slot.Visible = visible;
            }
        }
    }
}
