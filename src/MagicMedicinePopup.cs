/*
 * Drives the magic lotion popup: five bottles are dragged to a pour point, each plays a pouring
 * sequence and is sent back while an empty bottle appears, and after the fifth a stick tool
 * appears whose hover ticks fill a slider. Reaching 200 ticks plays the product reveal, then
 * closes the popup and tells the restore page's UI controller the step is done. m_tool and
 * m_bottleFinishCount carry state from the hover callback to the finish callback, and BlockLayer
 * blocks input from a bottle's arrival until its top image settles.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MagicMedicinePopup : BasePopUp
{
    public Image bg;
    public Transform bottlePos;
    public Transform bottleParent;
    public Transform liquid;
    public Transform emptyBottle1;
    public Transform emptyBottle2;
    public Transform emptyBottle3;
    public Transform emptyBottle4;
    public Transform emptyBottle5;
    public Transform stickTool;
    public ParticleSystem particle;
    public ParticleSystem bounceParticle;
    public ParticleSystem smokeParticle;
    public Slider slider;
    public Image product;
    /// <summary>
    /// Last bottle hovered; AnimationFinishAction reads its name and cached top image position, so
    /// OnBottleHover must set it first.
    /// </summary>
    private CollisionTriggerTool m_tool;
    private int m_bottleFinishCount;
    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["HairRestore/magic_bg.png"];
        AudioManager.Instance.PlaySoundEffect("Voice/Level2/magic lotion");
    }
    /// <summary>
    /// Subscribes before the tween so the tool's animation-finish event reaches
    /// AnimationFinishAction; the liquid starts growing 2 s after the tool reaches bottlePos and
    /// snaps back to zero once grown.
    /// </summary>
    public void OnBottleHover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        m_tool = tool;
        tool.animationFinishAction += AnimationFinishAction;
        tool.drager.dragTarget.transform.DOMove(bottlePos.position, 1f).OnComplete(() =>
        {
            tool.tool_default_Image.rectTransform.DOKill();
            tool.changeToolAnim();
            AudioManager.Instance.PlaySoundEffect("Effect/milk", 1, 1.8f);
            tool.drager.dragTarget.transform.parent = bottleParent;
            liquid.DOScale(Vector3.one, 0.8f).SetDelay(2).OnComplete(() =>
            {
                liquid.localScale = Vector3.zero;
                if (!smokeParticle.isPlaying)
                    smokeParticle.Play();
            });
        });
    }
    /// <summary>
    /// The tool's GameObject name must be Bottle1 to Bottle5, as it picks the empty bottle slot the
    /// skeleton flies to before the tool is destroyed on its way back.
    /// </summary>
    private void AnimationFinishAction(BaseTool tool)
    {
        AudioManager.Instance.StopSoundEffect("Effect/milk");
        string name = m_tool.gameObject.name;
        Transform emptyBottle = null;
        switch (name)
        {
            case "Bottle1":
                emptyBottle = emptyBottle1;
                break;
            case "Bottle2":
                emptyBottle = emptyBottle2;
                break;
            case "Bottle3":
                emptyBottle = emptyBottle3;
                break;
            case "Bottle4":
                emptyBottle = emptyBottle4;
                break;
            case "Bottle5":
                emptyBottle = emptyBottle5;
                break;
        }
        tool.toolSkeleton.DOKill();
        tool.toolSkeleton.DOMove(emptyBottle.position, 0.5f).OnComplete(() =>
        {
            tool.drager.backEffect = UGUIDrag.DragBackEffect.Destroy;
            tool.drager.BackPosition();
            emptyBottle.gameObject.SetActive(true);
        });
        // Counting finished bottles, removing the block layer and unsubscribing all sit in this
        // tween's completion, so they run only for tools with a top image.
        if (tool.tool_top_img)
        {
            tool.tool_top_img.transform.DOKill();
            tool.tool_top_img.transform.DOLocalMove(m_tool.cacheTopImagPos, 0.8f).OnComplete(() =>
            {
                tool.tool_top_img.transform.DOKill();
                tool.tool_top_img.transform.eulerAngles = Vector3.zero;
                m_bottleFinishCount++;
                // After the fifth bottle the stick tool slides 2.5 world units left while the
                // slider pops to 0.8 scale.
                if (m_bottleFinishCount == 5)
                {
                    stickTool.gameObject.SetActive(true);
                    stickTool.DOMove(new Vector3(stickTool.position.x - 2.5f, stickTool.position.y, stickTool.position.z), 0.8f);
                    slider.transform.DOScale(Vector3.one * 0.8f, 0.8f).SetEase(Ease.OutBounce);
                }
                BlockLayer.Remove();
                m_tool.animationFinishAction -= AnimationFinishAction;
            });
        }
    }
    private int m_hoverCount;
    /// <summary>
    /// Each hover call adds one tick and the slider shows the count directly, so finishing takes
    /// 200 calls and a slider range that reaches 200.
    /// </summary>
    public void OnStickToolHover(CollisionTriggerTool tool)
    {
        tool.removeIndicator(tool.currentCollider.gameObject.name);
        ++m_hoverCount;
        slider.value = m_hoverCount;
        if (slider.value == 200)
        {
            m_hoverCount = 0;
            bounceParticle.Stop();
            tool.SetDragEnable(false);
            tool.hoverParticle.Stop();
            slider.transform.DOScale(Vector3.zero, 0.5f);
            tool.transform.DOMove(new Vector3(tool.transform.position.x + 5,
                         tool.transform.position.y, tool.transform.position.z), 0.8f).OnComplete
                         (() =>
                         {
                             product.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
                             particle.Play();
                             AudioManager.Instance.PlaySoundEffect("Effect/MagicWand");
                             product.GetComponent<Image>().DOFade(1, 1).SetDelay(1.5f).OnComplete(() =>
                               {
                                   ParticleManager.ParticlePlay("PopupParticle",transform,transform.position);
                                   AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
                                   smokeParticle.Stop();
                                   // Runs on close, so the tool is destroyed and the page notified
                                   // only after CloseDelay.
                                   onCloseEvent.AddListener(() =>
                                   {
                                       GameObject.Destroy(tool.gameObject);
                                       HairRestorePageManager.Instance.uiController.MagicBottleToolFinish();
                                   });
                                   CloseDelay(.5f);
                               });
                         });
        }
    }
}
