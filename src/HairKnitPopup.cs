/*
 * Runs the braiding popup. Dragging the tool over the hair counts hover callbacks, and each 70
 * advances the hair image one stage, from the generic shu_tou1 and shu_tou2 to two images specific
 * to the chosen style. After the fourth image it ends the drag and closes, and the close event
 * applies the style to the character and finishes the comb tool.
 */
using UnityEngine;
using DG.Tweening;

public class HairKnitPopup : BasePopUp
{
    private int m_hoverCount;

    /// <summary>
    /// Next image stage; the values 2, 3 and 4 are handled below.
    /// </summary>
    private int m_step = 2;

    public SpriteRenderer hair;
    public Transform tool;


    protected override void OnStart()
    {
        base.OnStart();
        // The first image comes from the popup's preloaded sprites rather than from a
        // StreamingAssets load.
        hair.sprite = loadedSprite["HairDecoration/shutou/shu_tou1.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Input stays blocked until the tool finishes scaling in.
        BlockLayer.Show("BlockLayer2");
        tool.localScale = Vector3.zero;
        tool.gameObject.SetActive(true);
        tool.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });
        AudioManager.Instance.PlaySoundEffect("Voice/Level3/braid");
    }

    /// <summary>
    /// 梳子拖动工具头，梳理编发
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverHair(CollisionTriggerTool tool)
    {
        m_hoverCount++;
        // Three advances are needed, so the braid finishes after 210 hover callbacks; once m_step
        // reaches 5, each further 70 only plays the particle.
        if (m_hoverCount == 70)
        {
            m_hoverCount = 0;

            ParticleManager.ParticlePlay("ReplaceParticle", transform, transform.position);
            if (m_step == 2)
            {
                StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, @"HairDecoration/shutou/shu_tou2.png", hair.gameObject));
                m_step++;

            }
            else
            {
                string url = string.Empty;
                if (m_step == 3)
                {
                    // With style 3 this loads hair3_shu_tou3.png.
                    url = @"HairDecoration/shutou/hair" + HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex + "_shu_tou3.png";
                    StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, hair.gameObject));
                    m_step++;
                }
                else if (m_step == 4)
                {
                    url = @"HairDecoration/shutou/hair" + HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex + "_shu_tou4.png";
                    StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, hair.gameObject));
                    m_step++;
                    tool.drager.OnEndDrag(null);
                    CloseDelay();
                    ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
                    AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
                    // ChangeHairStyle runs only after the popup has closed.
                    onCloseEvent.AddListener(delegate {
                        HairDecorationPageManager.Instance.pageViewController.ChangeHairStyle(HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex);

                        HairDecorationPageManager.Instance.uicontroller.combTool.FinishTool();
                    });
                }
            }
            
        }
    }
}
