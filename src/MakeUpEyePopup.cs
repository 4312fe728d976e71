/*
 * Lets the player restyle three eye-shadow layers in a popup before they are copied onto the
 * character. ShowSecondBar swaps one icon bar into secondContent and slides it in. Each Change
 * method turns a clicked icon's name suffix into an image path and loads that image into the
 * popup's own preview renderer. Any change sets m_isMakeUpEye, and only then does OnClose finish
 * the eye-shadow tool and copy the previews to the face.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeUpEyePopup : BasePopUp {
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
	/// Set by any Change call and never cleared here; it decides whether closing applies the look.
	/// </summary>
	private bool m_isMakeUpEye;

	void Awake() {
		// All three bars start hidden; OnShow then brings in the colour bar first.
		proporColorIcon.gameObject.SetActive(false);
		highlightIcon.gameObject.SetActive(false);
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
		AudioManager.Instance.PlaySoundEffect("Voice/Level6/eyes");
	}

	public void ShowSecondBar(RectTransform bar) {
		ClearSecondBarContent();
		bar.gameObject.SetActive(true);
		bar.SetParent(secondContent);
		bar.localScale = Vector3.one;
		// The bar starts 30% of its width to the right and eases back to x = 0, so a 400-wide bar
		// starts at x = 120.
		bar.anchoredPosition = new Vector2(bar.sizeDelta.x*0.3f,0);
		secondContent.sizeDelta = new Vector2(bar.sizeDelta.x,secondContent.sizeDelta.y);
		secondContent.anchoredPosition = Vector2.zero;

		// Killing the bar's old tweens first keeps a quick second call from racing a half-finished
		// slide.
		bar.DOKill();
		bar.DOAnchorPosX(0,1f).SetDelay(0.1f).SetEase(Ease.InOutBack);
	}

	void ClearSecondBarContent() {
		if(secondContent.childCount>0) {
			RectTransform preBar = secondContent.GetChild(0) as RectTransform;
			preBar.SetParent(transform);
			// Only the first child is handled: it moves back under the popup, off to (2000,2000),
			// and is hidden so it can be shown again later.
			preBar.anchoredPosition = new Vector2(2000,2000);
			preBar.gameObject.SetActive(false);
		}
	}

	public void ChangeEyeShadowProporColor(GameObject go){
		if(!m_isMakeUpEye) {
			m_isMakeUpEye = true;
		}
		// An icon named "icon_2" yields the suffix "2" and index 3, so it loads propor_color3.png.
		// A name with no number after its last underscore makes int.Parse throw.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/EyeShadow/ProporColor/propor_color"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path,proporColor));

		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	public void ChangeEyeShadowHighlight(GameObject go) {
		if(!m_isMakeUpEye) {
			m_isMakeUpEye = true;
		}
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/EyeShadow/Highlight/highlight"+index+".png";
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		StartCoroutine(LoadSpriteAndReplace(path,highlight));
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	public void ChangeEyeShadowFigure(GameObject go){
		if(!m_isMakeUpEye) {
			m_isMakeUpEye = true;
		}
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_")+1))+1;
		string path = "PrincessMakeUp/EyeShadow/Figure/figure"+index+".png";
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		StartCoroutine(LoadSpriteAndReplace(path,figure));
		ParticleManager.ParticlePlay("ReplaceParticle",this.transform,headBg.transform.position);
	}

	protected override void OnClose() {
		base.OnClose();
		if(m_isMakeUpEye) {
			PrincessMakeUpPageManager.Instance.uiController.eyeShadowTool.FinishTool();
			PrincessMakeUpPageManager.Instance.pageViewController.RefreshEyeStyle(this);
		}
	}
}
