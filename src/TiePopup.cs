/*
 * Runs a rubbing mini-game for the tie. While the pointer is over this object with the left button
 * held, fast mouse movement is counted. Every slipedCount fast frames advance the tie to its next
 * image. The second advance completes the game, schedules a delayed close and registers close-time
 * work on the page: finishing the tie tool and showing the tied cloth.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class TiePopup : BasePopUp {
	public Image tie;
	public int slipedCount;
	public Transform hand;

	private int m_slipCount;
	private bool m_isComplete;
	private int tieCount;
	private bool m_isHandShow;

    static UnityAction hj;

	protected override void OnStart() {
		base.OnStart();
		// The first image comes from the popup's preloaded sprites; later ones are streamed.
		tie.sprite = this.loadedSprite["PrinceMakeUp/Tie/tie1.png"];
	}

	public void ShowHand() {
		m_isHandShow = true;
		hand.gameObject.SetActive(true);
		Vector3 pos = hand.localPosition;
		Sequence seq = DOTween.Sequence();
		seq.Append(hand.DOLocalMoveY(pos.y-150f,0.8f));
		seq.Append(hand.DOLocalMoveY(pos.y,0.8f));
		// Loops forever until OnMouseOver kills the tween on the first press; it is targeted at the
		// hand for that.
		seq.Play().SetLoops(-1).SetTarget(hand);
	}

	void OnMouseOver() {
        Debug.Log("OnMouseOver");

		if(m_isComplete) return;

		if(Input.GetMouseButton(0)&&!m_isComplete) {
			if(m_isHandShow) {
				hand.DOKill();
				// The hint hand disappears on the first press over the tie and is not shown again
				// by this method.
				hand.gameObject.SetActive(false);
				m_isHandShow = false;
			}
			// A frame counts only if either mouse axis moves more than 2 in magnitude.
			if(Mathf.Abs(Input.GetAxis("Mouse X"))>2||Mathf.Abs(Input.GetAxis("Mouse Y"))>2) {
				m_slipCount++;
				// With slipedCount 5, five fast frames load tie2.png and ten load tie3.png, which
				// ends the game.
				if(m_slipCount == slipedCount) {
					m_slipCount = 0;
					tieCount++;
					StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,"PrinceMakeUp/Tie/tie"+(tieCount+1)+".png",tie));
					ParticleManager.ParticlePlay("ReplaceParticle",transform,transform.position);
					AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

					if(tieCount == 2) {
                        m_isComplete = true;
                        onCloseEvent.AddListener(() =>
                        {
                            PrinceMakeUpPageManager.Inatance.uiController.tieTool.FinishTool();
                            // Disabling the tie layer's collider stops further rubbing once the
                            // popup has closed.
                            PrinceMakeUpPageManager.Inatance.pageViewController.tieLayer.GetComponent<Collider2D>().enabled = false;
                            PrinceMakeUpPageManager.Inatance.pageViewController.clothTie.SetActive(true);
                        });

                        CloseDelay();

                        ParticleManager.ParticlePlay("PopupParticle",transform,transform.position);
						AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
					}
				}
			}
		}
	}
}
