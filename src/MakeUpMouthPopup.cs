/*
 * Gives the player three lipstick layers to restyle in a popup before the mouth is updated.
 * ShowSecondBar parks the previous icon bar and slides the chosen one into secondContent.
 * ChangeProporColor, ChangeHighlight and ChangeFigure map an icon's numeric name suffix to a
 * Lipstick image and load it into a preview renderer. Once any of them has run, closing finishes
 * the lipstick tool and hands this popup to RefreshMouthStyle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeUpMouthPopup : BasePopUp {
	[Space]
	public RectTransform secondContent;
	public RectTransform proporColorIcon;
	public RectTransform highlightIcon;
	public RectTransform figureIcon;
	public Image headBg;
	public SpriteRenderer proporColor;
	public SpriteRenderer highlight;
	public SpriteRenderer figure;

	/// <summary>
	/// Becomes true on the first layer change; OnClose reads it to decide whether anything was
	/// applied.
	/// </summary>
	private bool m_isMakeUp;

	void Awake() {
		proporColorIcon.gameObject.SetActive(false);
		highlightIcon.gameObject.SetActive(false);
		// Bars stay hidden until ShowSecondBar activates and reparents one of them.
		figureIcon.gameObject.SetActive(false);
	}

	protected override void OnUnlockContents() {
		UnlockToolIcons(proporColorIcon);
		UnlockToolIcons(highlightIcon);
		UnlockToolIcons(figureIcon);
	}

	protected override void OnShow() {
		base.OnShow();
		ShowSecondBar(proporColorIcon);
		AudioManager.Instance.PlaySoundEffect("Voice/Level6/lipstick");
	}

	public void ShowSecondBar(RectTransform bar) {
		ClearSecondBarContent();
		bar.gameObject.SetActive(true);
		bar.SetParent(secondContent);
		bar.localScale = Vector3.one;
		bar.anchoredPosition = new Vector2(bar.sizeDelta.x*0.3f,0);
		// secondContent is resized to the bar's width so the container matches whichever bar it
		// holds.
		secondContent.sizeDelta = new Vector2(bar.sizeDelta.x,secondContent.sizeDelta.y);
		secondContent.anchoredPosition = Vector2.zero;

		bar.DOKill();
		// The slide waits 0.1 s and then takes 1 s; InOutBack overshoots slightly past x = 0
		// before settling.
		bar.DOAnchorPosX(0,1f).SetDelay(0.1f).SetEase(Ease.InOutBack);
	}

	void ClearSecondBarContent() {
		if(secondContent.childCount>0) {
			RectTransform preBar = secondContent.GetChild(0) as RectTransform;
			// Reparenting to the popup empties secondContent, so the next bar becomes child 0.
			preBar.SetParent(transform);
			preBar.anchoredPosition = new Vector2(2000,2000);
			preBar.gameObject.SetActive(false);
		}
	}

	public void ChangeProporColor(GameObject go){
		if(!m_isMakeUp) {
			m_isMakeUp = true;
		}
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/Lipstick/ProporColor/propor_color"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path,proporColor));

		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	public void ChangeHighlight(GameObject go) {
		if(!m_isMakeUp) {
			m_isMakeUp = true;
		}
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/Lipstick/Highlight/highlight"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path,highlight));
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	public void ChangeFigure(GameObject go) {
		if(!m_isMakeUp) {
			m_isMakeUp = true;
		}
		// The suffix is zero-based while file names start at 1: "x_0" loads figure1.png.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/Lipstick/Figure/figure"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path,figure));
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	protected override void OnClose() {
		base.OnClose();
		if(m_isMakeUp) {
			// liptickTool is the field's own spelling on the UI controller.
			PrincessMakeUpPageManager.Instance.uiController.liptickTool.FinishTool();
			PrincessMakeUpPageManager.Instance.pageViewController.RefreshMouthStyle(this);
		}
	}
}
