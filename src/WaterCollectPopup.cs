/*
 * Popup where tapping droplets fills a glass. Each droplet follows its DOTweenPath and adds a
 * tenth of fill when it finishes. When the fill reaches 1, the popup closes and swaps the empty
 * glass tool for the filled one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaterCollectPopup : BasePopUp
{
    public Sprite waterDripping;
    public Image water;
    public Transform hand;
    bool m_isHandShow = true;
    protected override void OnShow()
    {
        base.OnShow();
        hand.gameObject.SetActive(true);
        hand.DOScale(Vector3.one*0.6f,0.8f).SetLoops(-1,LoopType.Yoyo);
        AudioManager.Instance.PlaySoundEffect("Voice/Level1/water");
    }
    public void OnClickDroplet(Transform droplet)
    {
        // Turning off the touch-scale effect stops the droplet from reacting while it moves along
        // its path.
        droplet.GetComponent<UITouchScale>().enabled = false;
        if (m_isHandShow)
        {
            m_isHandShow = false;
            hand.gameObject.SetActive(false);
        }
        var dotw = droplet.GetComponent<DOTweenPath>();
        dotw.DOPlay();
        dotw.onStart.AddListener(() => 
        {
            droplet.GetComponent<Image>().sprite = waterDripping;
        });
        dotw.onComplete.AddListener(() => 
        {
            // Ten finished droplets are needed to reach full. Each drop except the last spawns a
            // step particle at the glass.
            water.fillAmount+=0.1f;
            Object.Destroy(droplet.gameObject);
            AudioManager.Instance.PlaySoundEffect("Effect/Water Drop");
            if (water.fillAmount == 1)
            {
                CloseDelay(1);
                ParticleManager.ParticlePlay("PopupParticle",transform,transform.position);
                AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
                // The swap and FinishTool are added to the close event, so they run when the popup
                // closes, not while it is still open.
                onCloseEvent.AddListener(() => 
                {
                    SaveThePrincePageManager.Instance.uiController.glassTool.gameObject.SetActive(false);
                    SaveThePrincePageManager.Instance.uiController.glassFilledTool.gameObject.SetActive(true);
                    SaveThePrincePageManager.Instance.uiController.glassTool.GetComponent<BaseTool>().FinishTool();
                    
                });
            }
            else
            {
                var particle = GameObject.Instantiate(Resources.Load<ParticleSystem>("StepParticle"));
                particle.transform.SetParent(transform);
                particle.transform.position = water.transform.position;
            }
        });
    }
}
