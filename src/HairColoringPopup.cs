/*
 * Runs the hair-dye mixing popup. Each dye bottle dropped on the bowl goes to OnBottleHover, which
 * moves it into place and starts its pour. AnimationFinishAction is hooked onto the tool's
 * animation-finish event; it greys that bottle's icon, parks the bottle at its empty marker and
 * counts it. When the third bottle finishes, the stirring stick and a progress slider appear and
 * bottle dragging is switched off. OnStickToolDrag then counts stirring calls, drops water into
 * the bowl every 41 calls and advances the slider. When the slider reaches 1, the popup schedules
 * the bowl swap on the page UI and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HairColoringPopup : BasePopUp {

    public Image bg;
    public Image red;
    public Image blue;
    public Image purper;

    public Transform bottlePos;
    public Transform bottlePourOutParent;
    public Transform rinse;
    public Transform liquid;
    public RectTransform bowLiquid;
    public Transform waterDropParent;

    public Transform bottle;
    public Transform emptyBottlePurple;
    public Transform emptyBottleRed;
    public Transform emptyBottleBlue;

    public Slider slider;

    public Transform stickTool;
    public ParticleSystem stickParticle;
    public ParticleSystem bottleParticle;

    /// <summary>
    /// Counts bottles whose top image has returned after pouring; the stick and slider appear when
    /// it reaches 3.
    /// </summary>
    private int m_bottleFinishCount;
    /// <summary>
    /// Counts stirring calls since the last water drop and is reset to 0 whenever a drop spawns.
    /// </summary>
    private int m_hoverCount;
    /// <summary>
    /// Set once the slider fills; after that stirring returns at once, and drops still landing skip
    /// the completion block.
    /// </summary>
    private bool m_isComplete;
    private int num;

    protected override void OnStart()
    {
        base.OnStart();

        bg.sprite = loadedSprite["HairRestore/coloring_bg.png"];

        AudioManager.Instance.PlaySoundEffect("Voice/Level2/dye");
    }

    public void OnBottleHover(CollisionTriggerTool tool)
    {
        // Blocks input while the bottle flies in and pours; AnimationFinishAction removes the
        // block once the bottle's top image has settled.
        BlockLayer.Show("BlockLayer2");

        tool.SetDragEnable(false);
        // AnimationFinishAction removes this subscription itself after the top image returns.
        tool.animationFinishAction += AnimationFinishAction;

        tool.drager.dragTarget.transform.DOMove(bottlePos.position,1f).OnComplete(()=>{
            tool.tool_default_Image.rectTransform.DOKill();
            tool.changeToolAnim(true);

            AudioManager.Instance.PlaySoundEffect("Effect/milk",1f,2f);
            // The rinse rise and the liquid growth share the same 2.2 s delay and 0.8 s duration,
            // so they run together.
            rinse.DOScale(Vector3.one , 0.8f).SetDelay(2.2f);
            rinse.DOMoveY(rinse.position.y + 0.055f ,0.8f).SetDelay(2.2f);

            // Parented under bottlePourOutParent while pouring; AnimationFinishAction moves it
            // back under bottlePos.
            tool.drager.dragTarget.transform.parent = bottlePourOutParent;
            liquid.DOScale(Vector3.one * 100,0.8f).SetDelay(2.2f).OnComplete(()=>{
                // Reset to zero scale so the next pour, or the stirring, grows the liquid from
                // nothing again.
                liquid.localScale = Vector3.zero;
            });
           
        });
    }

    void AnimationFinishAction(BaseTool tool)
    {
        AudioManager.Instance.StopSoundEffect("Effect/milk");

        // The branch is chosen by the tool's GameObject name, so renaming a bottle object in the
        // scene changes which icon and empty marker are used.
        string toolName = tool.gameObject.name;
        Transform emptyBottle = null;

        switch(toolName)
        {
            case "BottlePurple":
                emptyBottle = emptyBottlePurple;
                purper.color = Color.gray;
                break;
            case "BottleRed":
                emptyBottle = emptyBottleRed;
                red.color = Color.gray;
                break;
            case "BottleBlue":
                emptyBottle = emptyBottleBlue;
                blue.color = Color.gray;
                break;
        }
            
        bottleParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        tool.drager.dragTarget.transform.parent = bottlePos;
        tool.toolSkeleton.DOKill();
        // The bottle flies to its empty marker in 0.5 s. Its drag is then set to destroy on return
        // and sent back, and the static empty bottle is shown in its place.
        tool.toolSkeleton.DOMove(emptyBottle.position,0.5f).OnComplete(()=>{
            tool.drager.backEffect = UGUIDrag.DragBackEffect.Destroy;
            tool.drager.BackPosition();
            emptyBottle.gameObject.SetActive(true);
        });

        if (tool.tool_top_img)
        {
            tool.tool_top_img.transform.DOKill();
            tool.tool_top_img.transform.DOLocalMove(tool.cacheTopImagPos,0.8f)
            .OnComplete(()=>{
                tool.tool_top_img.transform.DOKill();
                tool.tool_top_img.transform.eulerAngles = Vector3.zero;
            
                // Counted only after the top image is back, so stirring starts after the third
                // bottle's animation has settled.
                m_bottleFinishCount++;
                if (m_bottleFinishCount == 3)
                {
                    bowLiquid.parent.parent.GetComponent<CanvasGroup>().DOFade(1, 1);

                    stickTool.gameObject.SetActive(true);
                    // The stick first flies over 1 s to a point 0.5 right of and 1.5 above the
                    // liquid, then drops onto it in 0.5 s. Its collider is enabled as the drop
                    // starts, so stirring can register.
                    stickTool.DOMove(new Vector3(liquid.position.x+0.5f,liquid.position.y+1.5f,stickTool.position.z),1f).OnComplete(()=>{
                        stickTool.DOMove(new Vector3(liquid.position.x,liquid.position.y,stickTool.position.z),0.5f);
                        stickTool.GetComponent<Collider2D>().enabled = true;
                    });

                    slider.transform.localScale = Vector3.zero;
                    slider.gameObject.SetActive(true);
                    slider.transform.DOScale(Vector3.one*0.8f, 0.8f).SetDelay(1).SetEase(Ease.OutBack);

                    bowLiquid.parent.GetComponent<CanvasGroup>().DOFade(1,1);

                    // Turns off every UGUIDrag under bottle so no bottle can be dragged once
                    // mixing starts.
                    UGUIDrag[] drags = bottle.GetComponentsInChildren<UGUIDrag>();
                    foreach (var drag in drags)
                    {
                        drag.enabled = false;
                    }
                }

                // Releases the block set in OnBottleHover and unsubscribes, so a later animation
                // finish on this tool does not rerun this handler.
                BlockLayer.Remove();
                tool.animationFinishAction -= AnimationFinishAction;
                
            });
        }
    }

    public void OnStickToolDrag()
    {
        if (m_isComplete)
            return;

        if (!stickParticle.isPlaying)
        {
            stickParticle.Play();
        }

        // Each stirring call restarts the liquid growth from zero over 0.3 s, so the liquid pulses
        // while the stick moves.
        liquid.DOKill();
        liquid.localScale = Vector3.zero;
        liquid.DOScale(Vector3.one * 100,0.3f);

        m_hoverCount++;
        
        // A drop spawns on the 41st call since the last reset: counts run from 1 to 41, then start
        // again at 0.
        if (m_hoverCount > 40)
        {
            m_hoverCount = 0;

            Transform waterDrop = Instantiate(Resources.Load<GameObject>("WaterDrop")).transform;
            waterDrop.parent = waterDropParent;
            waterDrop.localPosition = Vector3.zero;
            waterDrop.localScale = Vector3.one;

            waterDrop.DOMoveY(bowLiquid.position.y,0.5f).OnComplete(()=>{
                AudioManager.Instance.PlaySoundEffect("Effect/Water Drop");
                ParticleManager.ParticlePlay("StepParticle", bowLiquid, bowLiquid.position);
                waterDrop.DOScale(Vector3.zero,0.3f).OnComplete(()=>{
                    Destroy(waterDrop.gameObject);
                });

                // The bowl's liquid rises by one anchored unit for each drop that lands.
                bowLiquid.anchoredPosition = new Vector2(bowLiquid.anchoredPosition.x , bowLiquid.anchoredPosition.y + 1);

                // With the slider starting at 0 and its maximum at 1, eight landed drops of 0.125
                // reach exactly 1, because sums of 0.125 are exact in float.
                slider.value += 0.125f;
              
                // Drops already in flight can still land after completion, with the slider clamped
                // at 1; m_isComplete lets only the first completion through.
                if (slider.value == 1 && !m_isComplete)
                {
                    m_isComplete = true;
                    
                    stickTool.GetComponent<Collider2D>().enabled = false;

                    // The bowl swap runs on close: the empty bow tool is hidden, the full one is
                    // shown, and the empty tool is marked finished.
                    onCloseEvent.AddListener(()=>{
                        HairRestorePageManager.Instance.uiController.emptyBowTool.gameObject.SetActive(false);
                        HairRestorePageManager.Instance.uiController.fullBowTool.gameObject.SetActive(true);
                        HairRestorePageManager.Instance.uiController.emptyBowTool.GetComponent<BaseTool>().FinishTool();
                    });

                    ParticleManager.ParticlePlay("PopupParticle", this.transform, this.transform.position);
                    AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");

                    if (stickParticle.isPlaying)
                    {
                        stickParticle.Stop();
                    }

                    CloseDelay(0.5f);
                }
            });
        }
    }
}
