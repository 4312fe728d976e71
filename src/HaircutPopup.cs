/*
 * Runs the cutting step. The scissors tool pops in while input is blocked. Each hover over the
 * current cut point grays it, removes it and enables the next point. On the sixth removal the drag
 * ends, the hair and guide line fade, and the popup closes after hooking HaircutComplete to its
 * close event.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HaircutPopup : BasePopUp
{
    public Transform tool;
    public Image longHair;
    public Image line;

    /// <summary>
    /// Counts cut points removed; reaching 6 ends the step.
    /// </summary>
    int m_colCount = 0;

    protected override void OnShow()
    {
        BlockLayer.Show("BlockLayer2");

        base.OnShow();
        tool.localScale = Vector3.zero;
        tool.gameObject.SetActive(true);

        // Input stays blocked until the 0.6 s pop-in tween finishes.
        tool.DOScale(Vector3.one * 0.8f, 0.6f).SetEase(Ease.OutBack).OnComplete(()=> 
        {
            BlockLayer.Remove(0);
        });

        AudioManager.Instance.PlaySoundEffect("Voice/Level1/scissors2", 1, 0);
    }

    public void OnPinkScissorsToolHover(CollisionTriggerTool tool)
    {
        tool.currentCollider.GetComponent<Image>().color = Color.gray;
        // The image is grayed before DestroyImmediate removes the collider. After UpdateContainer,
        // the first remaining collider is enabled, so the points are cut in order.
        DestroyImmediate(tool.currentCollider);

        m_colCount++;

        tool.UpdateContainer();

        if (tool.colliders.Length > 0)
        {
            tool.colliders[0].enabled = true;
        }

        if (m_colCount == 6)
        {
            tool.drager.OnEndDrag(null);

            ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
            AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash", 1, 0);

            line.DOFade(0, 1);
            longHair.DOFade(0, 1).OnComplete(() =>
            {
                onCloseEvent.AddListener(SaveThePrincePageManager.Instance.uiController.HaircutComplete);
                Close();
            });
        }
    }

    private void OnDestroy()
    {
        onCloseEvent.RemoveListener(SaveThePrincePageManager.Instance.uiController.HaircutComplete);
    }
}
