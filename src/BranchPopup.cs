/*
 * Runs the garland branch-weaving minigame in a popup, swapping the branch image through numbered
 * branch_knit frames as each stage ends. m_step is shared by every stage, so the stages must run
 * in order. Clipping away every cut piece loads the current frame and arms clicking, and two
 * clicks on the popup advance m_step to 4 and switch to swiping. Swipes counted against
 * slipedCount then advance it to 6, where the popup closes and its close event dresses the garland
 * and finishes the branch tool. OnHoverBranch is a separate path that advances one frame per 70
 * hover callbacks and also closes at 6.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class BranchPopup : BasePopUp
{
    public Image branch;
    public Transform tool;
    public Transform hand;
    public Slider slider;
    /// <summary>
    /// Qualifying swipes needed for each frame advance; the slider spans two such rounds, so with
    /// 10 it fills after 20 swipes.
    /// </summary>
    public int slipedCount;

    /// <summary>
    /// Hover callbacks since the last frame advance in OnHoverBranch; reset to zero on reaching 70.
    /// </summary>
    private int m_hoverCount;

    /// <summary>
    /// Set once the clip stage ends, and cleared while a clicked frame loads, so one click cannot
    /// advance m_step twice before its image arrives.
    /// </summary>
    private bool m_clickEnable;

    /// <summary>
    /// m_slipEnable turns on at step 4; m_slipCount counts swipes toward the next advance and
    /// resets each time it reaches slipedCount.
    /// </summary>
    private bool m_slipEnable;
    private int m_slipCount;

    /// <summary>
    /// Swipes over the whole swipe stage, never reset, used only to fill the slider.
    /// </summary>
    private int m_totalCount;

    /// <summary>
    /// Number in the next branch_knit file name, starting at 2.
    /// </summary>
    private int m_step = 2;

    protected override void OnShow()
    {
        base.OnShow();
        // Input is blocked while the tool scales in from zero to 0.9 with an overshoot, and
        // unblocked when that tween completes.
        BlockLayer.Show("BlockLayer2");
        tool.localScale = Vector3.zero;
        tool.gameObject.SetActive(true);
        tool.DOScale(Vector3.one*0.9F, 0.6f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });
        AudioManager.Instance.PlaySoundEffect("Voice/Level4/frame");
    }
	
    /// <summary>
	///　梳子拖动藤条工具头，梳理藤条
	/// </summary>
	/// <param name="tool"></param>
	public void OnHoverBranch(CollisionTriggerTool tool)
    {
        m_hoverCount++;
        // Every 70th hover call advances one frame, so each frame costs 70 callbacks of dragging.
        if (m_hoverCount == 70)
        {
            m_hoverCount = 0;

            ParticleManager.ParticlePlay("ReplaceParticle", transform, transform.position);

            string url = @"Garland/BranchKnit/branch_knit" + m_step + ".png";
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, branch));

            // The frame just loaded is checked before m_step increments, so frame 6 is the last
            // one shown here before closing.
            if (m_step == 6)
            {
                tool.drager.OnEndDrag(null);
                CloseDelay();
                ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
                AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
                onCloseEvent.AddListener(delegate {
                    GarlandPageManager.Instance.pageViewController.WearGarland();

                    GarlandPageManager.Instance.uiController.branchTool.FinishTool();
                });
            }
            m_step++;
        }
    }

    /// <summary>
    /// 剪藤条
    /// </summary>
    /// <param name="tool"></param>
    public void OnClipToolHover(CollisionTriggerTool tool)
    {
        Collider2D col = tool.currentCollider;
        // Disabled at once so the same piece cannot fire this callback again during its 0.8 second
        // fall.
        col.enabled = false;

        col.transform.GetComponent<SpriteRenderer>().DOFade(0, 0.4f).SetDelay(0.4f);

        col.transform.DOLocalMoveY(-3.5f, 0.8f).OnComplete(() => {
            // DestroyImmediate removes the child now, so the childCount check below already
            // excludes it; a deferred Destroy would leave it counted until the end of the frame.
            DestroyImmediate(col.gameObject);
            if (tool.collidersContainer.childCount == 0)
            {
                ParticleManager.ParticlePlay("ReplaceParticle", transform, transform.position);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

                // m_step is not incremented here, so the first click stage starts from the frame
                // this loads.
                string url = @"Garland/BranchKnit/branch_knit" + m_step + ".png";
                StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, branch));

                hand.gameObject.SetActive(true);
                // The hand pulses between full and half scale without end until a click kills its
                // tween.
                hand.DOScale(Vector3.one * 0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                tool.changeToolAnim(false, true);
                tool.SetDragEnable(false);
                tool.transform.DOScale(Vector3.zero, 0.3f);
                // Clicks are enabled only after the tool has shrunk away.
                tool.transform.DOScale(0, 0.5f).OnComplete(() => {
                    m_clickEnable = true;
                });

            }
        });
    }

    /// <summary>
    /// Unity calls this every frame the pointer is over this object's collider, so the click and
    /// swipe handling below is polled once per frame.
    /// </summary>
    void OnMouseOver()
    {
        if (m_clickEnable && Input.GetMouseButtonDown(0))
        {

            if (hand.gameObject.activeSelf)
            {
                hand.DOKill();
                hand.localPosition = Vector3.zero;
                hand.localScale = Vector3.one;
                hand.gameObject.SetActive(false);
            }
            // Clicking stays disarmed until the new frame's load callback turns it back on.
            m_clickEnable = false;
            m_step++;

            ParticleManager.ParticlePlay("ReplaceParticle", transform, transform.position);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            string url = @"Garland/BranchKnit/branch_knit" + m_step + ".png";
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, branch, () =>
            {
                hand.gameObject.SetActive(true);
                hand.DOScale(Vector3.one * 0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                m_clickEnable = true;
                // With m_step starting at 2, the second click lands here: the pulsing hint is
                // replaced by a hand swinging from 50 left of centre to 100 right, and the swipe
                // stage begins.
                if (m_step == 4)
                {
                    hand.DOKill();
                    hand.localPosition = Vector3.zero;
                    hand.localScale = Vector3.one;
                    hand.gameObject.SetActive(false);

                    m_clickEnable = false;
                    hand.gameObject.SetActive(true);
                    hand.localPosition = new Vector2(hand.localPosition.x - 50, hand.localPosition.y);
                    hand.DOLocalMoveX(hand.localPosition.x + 150, 0.8f).SetLoops(-1, LoopType.Yoyo);
                    m_slipEnable = true;
                    slider.gameObject.SetActive(true);
                }
            }));
        }

        //藤条滑动
        if (slider.value == 1)
            return;
        if (m_slipEnable && Input.GetMouseButton(0))
        {
            // A swipe is any frame where either mouse axis moves more than 2 while the button is
            // held, so one long drag can count many times.
            if (Mathf.Abs(Input.GetAxis("Mouse X")) > 2 || Mathf.Abs(Input.GetAxis("Mouse Y")) > 2)
            {
                if (hand.gameObject.activeSelf)
                {
                    hand.DOKill();
                    hand.gameObject.SetActive(false);
                }
                m_slipCount++;

                m_totalCount++;
                // Example with slipedCount 10: after 15 swipes the slider reads 15/20 = 0.75.
                slider.value = (float)m_totalCount / (slipedCount*2);

                // Two rounds move m_step from 4 to 6, matching the slider reaching 1.
                if (m_slipCount == slipedCount)
                {
                    m_slipCount = 0;
                    m_step++;
                    StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, @"Garland/BranchKnit/branch_knit" + m_step + ".png", branch));

                    ParticleManager.ParticlePlay("ReplaceParticle", transform, transform.position);
                    AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
                    if (m_step == 6)
                    {
                        onCloseEvent.AddListener(delegate
                        {
                            GarlandPageManager.Instance.pageViewController.WearGarland();

                            GarlandPageManager.Instance.uiController.branchTool.FinishTool();
                        });
                        CloseDelay();
                        ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
                        AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
                         
                    }
                }
            }
        }

    }
}
