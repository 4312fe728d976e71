/*
 * Applies make-up and clothes to the level's character sprites. InitCharacter moves matching parts
 * of a character carried in sharedData into place. Each hover handler first disables dragging,
 * hides the hint icon and moves the tool onto the hovered collider. It then shakes the tool with
 * tweens. Eyelash and blusher handlers load a sprite and open a second icon bar on the UI
 * controller. Eye shadow and lipstick open popups instead, and those popups later call
 * RefreshEyeStyle or RefreshMouthStyle. Clothes scales the character down, swaps the cloth sprite
 * and hides the original clothing slots.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine;

public class PrincessMakeUpPageViewController : MonoBehaviour {
	public Transform character;
	public ParticleSystem eyelashReplaceParticle;
	public ParticleSystem blusherReplaceParticle;
	public ParticleSystem clothesReplaceParticle;
	[Header("睫毛")]
	public SpriteRenderer leftEyelash;
	public SpriteRenderer rightEyelash;
	[Header("腮红")]
	public SpriteRenderer leftBlusher;
	public SpriteRenderer rightBlusher;
	[Header("眼影")]
	public SpriteRenderer leftEyeShadowPropor;
	public SpriteRenderer rightEyeShadowPropor;
	public SpriteRenderer leftEyeShadowHighlight;
	public SpriteRenderer rightEyeShadowHighlight;
	public SpriteRenderer leftEyeShadowFigure;
	public SpriteRenderer rightEyeShadowFigure;
	[Header("口红")]
	public SpriteRenderer lipstickPropor;
	public SpriteRenderer lipstickHighlight;
	public SpriteRenderer lipstickFigure;
	[Header("衣服")]
	public SpriteRenderer cloth;

	/// <summary>
	/// Clothing slots looked up in Start; OnClothesToolHover hides them after the new cloth is
	/// loaded.
	/// </summary>
	private GameObject m_skirt;
	private GameObject m_clothes;
	private GameObject m_loin;
	private GameObject m_belt;

	private SpriteRenderer m_hairStyleLayer;
	// 头发
	private Transform hairStyle;
	void Start() {
        // These lookups use a fixed scene path, so they depend on that hierarchy existing when
        // Start runs.
        m_skirt = GameObject.Find("Character/princessLevel6/slots/skirt"); m_clothes = GameObject.Find("Character/princessLevel6/slots/clothes");
        m_loin = GameObject.Find("Character/princessLevel6/slots/loin");
        m_belt = GameObject.Find("Character/princessLevel6/slots/belt");
    }

	// 初始化角色
	public void InitCharacter() {
		// 获得影子公主的角色
		if (BasePageManager.sharedData.ContainsKey("CharacterLevel4")) {
			// Maps each current child name to its transform so carried parts can replace them by
			// name.
			Dictionary<string, Transform> dic = new Dictionary<string, Transform>();

			for (int i = 0; i < character.childCount; i++) {
				var trans = character.GetChild(i);
				dic[trans.name] = trans;
			}
			
			Transform newChild = (BasePageManager.sharedData["CharacterLevel4"] as GameObject).transform;

			// Each active child of the carried-over character whose name matches a local part
			// takes that part's place and local transform; the local part is destroyed
			// immediately, so a later Find sees only the new one.
			// Inactive included: level 4 hid the carried root when its scene closed.
			foreach (var trans in newChild.GetComponentsInChildren<Transform>(true)) {
				if (trans != newChild) { 
					if (trans.gameObject.activeSelf && dic.ContainsKey(trans.name)) {
						Transform old = dic[trans.name];
						// The loop walks an array built before any reparenting, so moving children
						// out of the carried root does not disturb it.
						trans.parent = character;
						trans.localPosition = old.localPosition;
						trans.localScale = old.localScale;
						// Removing the name means a second carried part with the same name is not
						// matched again.
						dic.Remove(trans.name);
						DestroyImmediate(old.gameObject);
					}
				}
			}
			// Unmatched or inactive carried parts are destroyed with the root.
			Destroy(newChild.gameObject);
			dic.Clear();
			// Dropping the key stops a later InitCharacter call from repeating the swap.
			BasePageManager.sharedData.Remove("CharacterLevel4");

			m_hairStyleLayer = character.Find("HairStyleLayer").GetComponent<SpriteRenderer>();

            Debug.Log(m_hairStyleLayer);

			// When the carried character brings its own hair layer, the four skeleton hair slots
			// h0 to h3 are hidden so only one hairstyle shows.
			if (m_hairStyleLayer) {
				string[] paths = new string[] { "h0", "h1", "h2", "h3" };  
				for (int i = 0; i < paths.Length; i++) {
					var go = GameObject.Find("Character/princessLevel6/slots/" + paths[i]);
					go.SetActive(false);
				} 
			}
		}
	}

	#region Make Up Eyelash
	public void OnEyelashToolHover(CollisionTriggerTool tool) {
		tool.SetDragEnable(false);
		// 隐藏提示图标
		tool.removeIndicator(tool.currentCollider.gameObject.name);

		// The brush stops 0.5 left and 0.3 below the collider's centre before shaking.
		tool.drager.dragTarget.DOMove(new Vector3(tool.currentCollider.bounds.center.x-0.5f,tool.currentCollider.bounds.center.y-0.3f,tool.currentCollider.bounds.center.z),0.5f)
			.OnComplete(()=>{
				// 晃动刷子
				tool.drager.dragTarget.DOMoveX(tool.drager.dragTarget.position.x+0.3f, 0.8f);
				// Only this Y tween loops; three yoyo loops end on the lowered point, and its
				// completion paints the lashes and returns the brush.
				tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y-0.2f, 0.8f)
			.SetLoops(3,LoopType.Yoyo)
			.OnComplete(()=>{
				// 画睫毛	
				ChangeEyelash(1);

				// 恢复刷子位置
				tool.drager.BackPosition();
				// 显示二级菜单
				PrincessMakeUpPageManager.Instance.uiController.ShowSecondBar(PrincessMakeUpPageManager.Instance.uiController.eyelashIconsBar);
			});
		});
	}

	public void ChangeEyelash(int index) {
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		eyelashReplaceParticle.Play();
		string path = "PrincessMakeUp/Eyelash/jie_mao_"+index+".png";
		// Left and right renderers get the same path, each loaded by its own coroutine.
		StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,path,leftEyelash.gameObject));
		StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,path,rightEyelash.gameObject));
	}
	#endregion 

	#region Make Up Blusher
	public void OnBlusherToolHover(CollisionTriggerTool tool) {
		tool.SetDragEnable(false);
		// 隐藏提示图标
		tool.removeIndicator(tool.currentCollider.gameObject.name);

		// Blusher offsets only by 0.3 to the left; its shake is a single looping Y tween.
		tool.drager.dragTarget.DOMove(new Vector3(tool.currentCollider.bounds.center.x-0.3f,tool.currentCollider.bounds.center.y,tool.currentCollider.bounds.center.z),0.5f)
		.OnComplete(()=>{
			// 晃动刷子
			tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y-0.25f, 0.8f)
				.SetLoops(3,LoopType.Yoyo)
				.OnComplete(()=>{
					// 画腮红	
					ChangeBlusher(1);

					// 恢复刷子位置
					tool.drager.BackPosition();
					// 显示二级菜单
					PrincessMakeUpPageManager.Instance.uiController.ShowSecondBar(PrincessMakeUpPageManager.Instance.uiController.blusherIconsBar);
				});
			});
	}

	public void ChangeBlusher(int index) {
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		blusherReplaceParticle.Play();
		string path = "PrincessMakeUp/Blusher/sai_hong_"+index+".png";
		StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,path,leftBlusher.gameObject));
		StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,path,rightBlusher.gameObject));
	}
	#endregion 

	#region Make Up EyeShadow
	public void OnEyeShadowToolHover(CollisionTriggerTool tool) {
		tool.SetDragEnable(false);
		// 隐藏提示图标
		tool.removeIndicator(tool.currentCollider.name);

		tool.drager.dragTarget.DOMove(tool.currentCollider.bounds.center,0.5f)
			.OnComplete(()=>{
				// 晃动刷子
				tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y-0.2f, 0.8f)
					.SetLoops(3,LoopType.Yoyo)
					.OnComplete(()=>{
						// 正在化妆页面
						BasePopUp.Show<MakeUpEyePopup>("MakeUpEyePopup",tool.transform);

						// 恢复刷子位置
						tool.drager.BackPosition();
					});
			});
	}

	public void RefreshEyeStyle(MakeUpEyePopup popup) {
		// Sprites are copied by reference, so both eyes show the same assets as the popup
		// previews.
		leftEyeShadowPropor.sprite = popup.proporColor.sprite;
		rightEyeShadowPropor.sprite = popup.proporColor.sprite;
		leftEyeShadowFigure.sprite = popup.figure.sprite;
		rightEyeShadowFigure.sprite = popup.figure.sprite;
		leftEyeShadowHighlight.sprite = popup.highlight.sprite;
		rightEyeShadowHighlight.sprite = popup.highlight.sprite;
	}
	#endregion 

	#region Make Up Liptick
	public void OnLipstickToolHover(CollisionTriggerTool tool) {
		tool.SetDragEnable(false);
		// 隐藏提示图标
		tool.removeIndicator(tool.currentCollider.name);

		var targetPos = tool.currentCollider.bounds.center;
		// Lipstick aims 0.2 below the collider's centre.
		targetPos.y -= 0.2f;

		tool.drager.dragTarget.DOMove(targetPos,0.5f)
			.OnComplete(()=>{
				// 晃动刷子
				tool.transform.DOMoveX(tool.transform.position.x+0.4f, 0.8f)
					.SetLoops(3,LoopType.Yoyo)
					.OnComplete(()=>{
						// 正在化妆页面
						BasePopUp.Show<MakeUpMouthPopup>("MakeUpMouthPopup",tool.transform);
						
						// 恢复刷子位置
						tool.drager.BackPosition();

						// Unlike eye shadow, the lipstick tool becomes draggable again right after
						// the popup opens.
						tool.SetDragEnable(true);
					});
			});
	}

	public void RefreshMouthStyle(MakeUpMouthPopup popup) {
		lipstickFigure.sprite = popup.figure.sprite;
		lipstickHighlight.sprite = popup.highlight.sprite;
		lipstickPropor.sprite = popup.proporColor.sprite;
	}
	#endregion

	#region Make Up Clothes
	public void OnClothesToolHover(CollisionTriggerTool tool) {
		// 隐藏提示图标
		tool.removeIndicator(tool.currentCollider.gameObject.name);
		// Ends the drag directly instead of disabling it, since no brush animation follows.
		tool.drager.OnEndDrag(null);

		// 显示主角
		BlockLayer.Show("BlockLayer2");
		// The character shrinks to half size while moving to local y = 2.85 over 0.8 s, behind a
		// block layer that stops input.
		PrincessMakeUpPageManager.Instance.pageViewController.character.DOScale(new Vector3(0.5f,0.5f,0.5f),0.8f);
		PrincessMakeUpPageManager.Instance.pageViewController.character.DOLocalMoveY(2.85f,0.8f).
		OnComplete(()=>{
			// 换衣服
			ChangeClothes(1);

			// 隐藏角色原本衣服
			m_skirt.SetActive(false);
			m_clothes.SetActive(false);
			m_loin.SetActive(false);
			m_belt.SetActive(false);

			// 移除遮罩
			BlockLayer.Remove(0);
		});
	}

	/// <summary>
	/// 换衣服
	/// </summary>
	public void ChangeClothes(int index) {
		clothesReplaceParticle.Play();
		// ChangeClothes(1) loads cloth_1.png into the single cloth renderer.
		string path = "PrincessMakeUp/Clothes/cloth_"+index+".png";
		StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,path,cloth.gameObject));

		AudioManager.Instance.PlaySoundEffect("UI/shiny");
	}
	#endregion
}
