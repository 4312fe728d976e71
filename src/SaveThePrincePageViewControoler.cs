/*
 * Plays the on-character result of each treatment tool. Each handler gets a CollisionTriggerTool
 * whose currentCollider is the target that was hit. It locks dragging, runs tweens and counts hits
 * per tool: three cut strands, five dressed wounds or five pulled thorns finish a tool. After
 * FinishTool it checks the UI controller's finished count, and at exactly 6 it blocks input and
 * starts ShowTalkUI. Tweezers and the filled glass share fields with Update. The tweezers handler
 * sets m_weezersTool, m_col and the hover flag so Update checks each frame for a pull. The glass
 * handler stores an Animator that Update watches until its clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SaveThePrincePageViewControoler : MonoBehaviour
{
	public Transform characterLayer;
	public Transform hand;
	public Sprite emptyGlass;
	public SpriteRenderer openEyes;
	public Transform hairPackLayer;
	int m_cirrusCount;
	int m_hoverCount;
	Collider2D m_preCollider;
	int m_medicineHoverCount;
	bool m_isTweezersToolHover;
	CollisionTriggerTool m_weezersTool;
	bool m_checkEnable;
	bool m_touchEnable;
	Collider2D m_col;
	int m_thornCount;
	Animator anim;
	CollisionTriggerTool m_glassFilledTool;
	bool animPlayed;

	public void Init()
	{
		// GetComponentsInChildren without the includeInactive flag skips colliders on inactive
		// objects, so only colliders that are active now are turned off.
		Collider2D[] cs = transform.GetComponentsInChildren<Collider2D>();
		foreach(var c in cs)
		{
			c.enabled = false;
		}
	}
						
	/// <summary>
	/// 剪刀工具
	/// </summary>
	/// <param name="tool"></param>
	public void OnScissorToolHover(CollisionTriggerTool tool)
	{
		// Dragging stays locked for the whole cutting sequence and is turned back on in the
		// completion callback.
		tool.SetDragEnable(false);

        tool.changeToolAnim(true);
        AudioManager.Instance.PlayMusic("Tools/scissors_cut_hair");
        tool.hoverParticle.Play();

        var sequence = DOTween.Sequence();

        Vector3 toPos = tool.currentCollider.bounds.center;
        // The second target is computed now, from where the tool is before the sequence plays. So
        // the scissors jump to 0.5 right and 0.7 below the strand's centre in 0.2s, then drift
        // back to about their start position, offset by (-0.05, +0.1), over 1.5s.
        sequence.Append(tool.transform.DOMove(new Vector3(toPos.x + 0.5f, toPos.y - 0.7f, toPos.z), 0.2f));
        sequence.Append(tool.transform.DOMove(new Vector3(tool.transform.position.x - 0.05f, tool.transform.position.y + 0.1f, tool.transform.position.z), 1.5f));
        sequence.Play().OnComplete(() =>
        {
			AudioManager.Instance.StopMusicByPath("Tools/scissors_cut_hair");
			tool.hoverParticle.Stop();
			// Turning the strand's collider off stops the same strand from being cut a second
			// time.
			tool.currentCollider.enabled = false;
			tool.SetDragEnable(true);
			tool.drager.BackPosition();
            tool.changeToolAnim(false);

            GameObject cirrusGo = tool.currentCollider.transform.gameObject;
            m_cirrusCount++;

			var particle = GameObject.Instantiate(Resources.Load<ParticleSystem>("StepParticle"));
			particle.transform.SetParent(transform);
			particle.transform.position = tool.currentCollider.bounds.center;
			tool.removeIndicator(cirrusGo.name);
			tool.removeIndicators();
			//delay消失
			cirrusGo.transform.DOKill();
			cirrusGo.transform.DOScale(new Vector3(0f,0f,0f),0.6f);
			// A 0.2s spin looped 3 times lasts 0.6s, the same as the scale tween, so the strand is
			// destroyed just as it reaches zero size.
			cirrusGo.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.2f, RotateMode.FastBeyond360)
				.SetLoops(3).OnComplete(() => 
				{
					GameObject.Destroy(cirrusGo);
				});

			// The exact match means only the third cut ends the tool. At that point the sibling
			// named cirrus1 under the same parent is also spun away, and the drag is ended.
			if (m_cirrusCount == 3)
			{
				var temp = cirrusGo.transform.parent.Find("cirrus1");
				tool.drager.OnEndDrag(null);
                tool.FinishTool();
				temp.DOLocalRotate(new Vector3(0, 0, 360), 0.2f, RotateMode.FastBeyond360)
					.SetLoops(3).OnComplete(() => 
					{
						GameObject.Destroy(temp.gameObject);
						// The finished count is read inside the spin callback, after FinishTool,
						// so this tool is already counted.
						if (SaveThePrincePageManager.Instance.uiController.toolsFinishedCount == 6)
						{
							BlockLayer.Show("BlockLayer2");
							StartCoroutine(SaveThePrincePageManager.Instance.uiController.ShowTalkUI());
						}
					});
				temp.DOScale(new Vector3(0f,0f,0f),0.6f);
			}
        });
	}

	/// <summary>
	/// 纱布工具
	/// </summary>
	/// <param name="tool"></param>
	public void OnMedicineToolHover(CollisionTriggerTool tool)
	{
        // Activating the wound's first child shows the dressing, and DelayDestoryWound fades the
        // wound out two seconds later.
        tool.currentCollider.transform.GetChild(0).gameObject.SetActive(true);
        tool.removeIndicator(tool.currentCollider.gameObject.name);
		// Only the collider component is destroyed, so the wound stays visible but cannot be hit
		// again.
		GameObject.Destroy(tool.currentCollider);
		StartCoroutine(DelayDestoryWound(2,tool.currentCollider.transform));
		AudioManager.Instance.PlaySoundEffect("Tools/Tissue_Use");
        tool.SetDragEnable(false);
        tool.drager.BackPosition();
		tool.removeIndicators();
        var particle = GameObject.Instantiate(Resources.Load<ParticleSystem>("StepParticle"));
        particle.transform.SetParent(transform);
        particle.transform.position = tool.currentCollider.bounds.center;
        m_medicineHoverCount++;
        // Every hit counts, so the fifth dressed wound finishes the gauze tool.
        if (m_medicineHoverCount == 5)
        {
            tool.FinishTool();

			if (SaveThePrincePageManager.Instance.uiController.toolsFinishedCount == 6)
			{
				BlockLayer.Show("BlockLayer2");
				StartCoroutine(SaveThePrincePageManager.Instance.uiController.ShowTalkUI());
			}
        }
	}

	/// <summary>
	/// Fades the wound and its first child over one second and destroys the wound when the child's
	/// fade ends; both need a SpriteRenderer.
	/// </summary>
	IEnumerator DelayDestoryWound(float delayTime,Transform wound)
	{
		yield return new WaitForSeconds(delayTime);
		wound.GetComponent<SpriteRenderer>().DOFade(0,1);
		wound.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0,1).OnComplete(() =>
		{
			GameObject.Destroy(wound.gameObject);
		});
	}

	/// <summary>
	/// 药草工具
	/// </summary>
	/// <param name="tool"></param>
	public void OnHerbToolHover(CollisionTriggerTool tool)
	{
		tool.drager.OnEndDrag(null);
		ShowHerbPopup(tool.transform);
	}

	//打开 药草popup
	public void ShowHerbPopup(Transform scalePos)
	{
		BasePopUp.Show<HerbPopup>("HerbPopup", scalePos);
	}

	/// <summary>
	/// 镊子工具
	/// </summary>
	/// <param name="tool"></param>
	public void OnTweezersTool(CollisionTriggerTool tool)
	{
		// Drag is locked and the block layer shown until CheckTweezersMove detects a pull and
		// restores them.
		tool.SetDragEnable(false);
		
		tool.removeIndicators();
		tool.currentCollider.enabled = false;
		BlockLayer.Show("BlockLayer2");
		tool.transform.DOMove(new Vector2(tool.currentCollider.transform.position.x+0.55f,
										  tool.currentCollider.transform.position.y+0.65f),0.2f)
						.OnComplete(() => 
						{
							AudioManager.Instance.PlaySoundEffect("Tools/largemetalclippers");
							ShowHandMove(tool.transform);
							m_isTweezersToolHover = true;
						});
		
		tool.changeToolAnim(false);
		m_weezersTool = tool;

		// m_col is the thorn from the previous tweezers hit. Unity's overloaded null check treats
		// a destroyed object as null, so a thorn that was already pulled is skipped here.
		if (m_col != null)
		{
			m_col.transform.DOKill();
            DestroyImmediate(m_col.gameObject);
            tool.UpdateContainer();
		}
		m_col = tool.currentCollider;
	}

	/// <summary>
	/// The hint starts 0.5 right and 0.5 below the tool and slides down 1.5 units in 0.5s. Looped
	/// twice, it runs for 1s and then hides.
	/// </summary>
	void ShowHandMove(Transform tool)
	{
		hand.gameObject.SetActive(true);
		Vector3 p = hand.position;
		p.x = tool.position.x+0.5f;
		p.y = tool.position.y-0.5f;
		hand.position = p;
		var seq = DOTween.Sequence();
		seq.Append(hand.DOMove(new Vector2(p.x,p.y-1.5f),0.5f))
		   .SetLoops(2)
		   .Play()
		   .OnComplete(() => 
		   {
			  hand.gameObject.SetActive(false);
		   });
	}

	/// <summary>
	/// The x/y difference is squared and compared to the threshold as given, and z is ignored. With
	/// the threshold 1, an offset of (0.6, 0.6) gives 0.72, so it counts as in range.
	/// </summary>
	private bool checkPointInDis(Vector3 point1, Vector3 point2, float distance)
    {
        var vec = point1 - point2;
        var dis = vec.x * vec.x + vec.y * vec.y;
        if (dis < distance)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// 检测镊子操作
	/// </summary>
    private void CheckTweezersMove()
    {
		// A press arms the gesture only if it starts within range of the tweezers.
		if (Input.GetMouseButtonDown(0))
        {
			var p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (this.checkPointInDis(p, m_weezersTool.transform.position, 1))
            {
                m_checkEnable = true;
				m_touchEnable = true;
            }
        }
        
		// While armed and held, a vertical mouse-axis reading above 0.5 counts as a pull. Clearing
		// m_checkEnable allows one pull per press.
		if (m_checkEnable && Input.GetMouseButton(0) && Mathf.Abs(Input.GetAxis("Mouse Y"))>0.5f)
		{
			m_checkEnable = false;
			m_weezersTool.drager.BackPosition();
			m_weezersTool.SetDragEnable(true);

			BlockLayer.Remove();
			hand.gameObject.SetActive(false);
			hand.DOKill();
			m_thornCount++;
			if (m_thornCount == 5)
			{
				m_weezersTool.FinishTool();
				if (SaveThePrincePageManager.Instance.uiController.toolsFinishedCount == 6)
				{
					BlockLayer.Show("BlockLayer2");
					StartCoroutine(SaveThePrincePageManager.Instance.uiController.ShowTalkUI());
				}
			}
			// The thorn drops 4 local units in 0.5s and is destroyed at the end; m_col is read
			// when the tween completes.
			m_col.transform.DOLocalMoveY(m_col.transform.localPosition.y-4f,0.5f).OnComplete(() =>
			{
                DestroyImmediate(m_col.gameObject);
                m_weezersTool.UpdateContainer();
			});
		}

		// Releasing after a pull clears the flags, so Update stops polling until the next tweezers
		// hit. A release without a pull leaves the gesture armed.
		if (!m_checkEnable && m_touchEnable && Input.GetMouseButtonUp(0))
		{
			m_isTweezersToolHover = false;
			m_checkEnable = false;
			m_touchEnable = false;

		}
    }

	public void OnEmptyGlassToolHover(CollisionTriggerTool tool)
	{
		tool.drager.OnEndDrag(null);
		ShowWaterCollectPopup(tool.transform);
		
	}
	public void ShowWaterCollectPopup(Transform scalePos)
	{
		BasePopUp.Show<WaterCollectPopup>("WaterCollectPopup", scalePos);
	}

	public void OnGlassFilledToolHover(CollisionTriggerTool tool)
	{
		
		// The tool and its Animator are stored so Update can finish the glass once the drinking
		// clip ends.
		m_glassFilledTool = tool;
		anim = tool.toolSkeleton.GetComponent<Animator>();
		tool.SetDragEnable(false);
		BlockLayer.Show("BlockLayer2");
		tool.transform.DOMove(new Vector2(tool.currentCollider.bounds.center.x-0.5f,
										tool.currentCollider.bounds.center.y-0.1f),1f)
						.OnComplete(() => 
						{
							StartCoroutine(ShowAnim(tool));
							tool.removeIndicator(tool.currentCollider.gameObject.name);
						});
	}

	IEnumerator ShowAnim(CollisionTriggerTool tool)
	{
		yield return new WaitForSeconds(0.5f);
		tool.changeToolAnim(true);

		AudioManager.Instance.PlaySoundEffect("Effect/gulp",0.5f,0);
		AudioManager.Instance.PlaySoundEffect("Effect/gulp",1f,1.5f);
		AudioManager.Instance.PlaySoundEffect("Effect/gulp",1f,3f);
		AudioManager.Instance.PlaySoundEffect("Effect/gulp",1f,4f);
	}

	/// <summary>
	/// 发簪工具
	/// </summary>
	/// <param name="tool"></param>
	public void OnHairPackToolHover(CollisionTriggerTool tool)
	{
		// The hair pin is finished at once. It then moves onto the target in 1s, grows to 1.2 over
		// 1s, and shrinks to nothing over 2s while the closed book appears.
		tool.currentCollider.enabled = false;
		tool.removeIndicator(tool.currentCollider.name);
		tool.SetDragEnable(false);
		tool.FinishTool();

		
		tool.transform.DOMove(new Vector2(tool.currentCollider.bounds.center.x,
						tool.currentCollider.bounds.center.y),1f)
						.OnComplete(() => 
						{
							tool.transform.DOScale(Vector3.one*1.2f,1f).OnComplete(() => 
							{
								tool.transform.DOScale(Vector3.zero,2f);
								SaveThePrincePageManager.Instance.uiController.ShowCloseBook();
							});
						});
	}

	void Update()
	{
		if (m_isTweezersToolHover)
		{
			this.CheckTweezersMove();
		}
		
		// animPlayed makes this run once. On layer 0, a normalizedTime of 1 or more means the
		// current state has played through at least once.
		if(anim && !animPlayed)
		{
			if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				animPlayed = true;
				m_glassFilledTool.changeToolAnim(false);
				m_glassFilledTool.tool_default_Image.sprite = emptyGlass;
				m_glassFilledTool.drager.BackPosition();
				SaveThePrincePageManager.Instance.uiController.glassTool.gameObject.SetActive(true);
				SaveThePrincePageManager.Instance.uiController.glassFilledTool.gameObject.SetActive(false);

				// Removing the drag component from the empty glass stops it from being dragged
				// again.
				UGUIDrag d = SaveThePrincePageManager.Instance.uiController.glassTool.GetComponent<UGUIDrag>();
				Destroy(d);

				BlockLayer.Remove();
				SaveThePrincePageManager.Instance.uiController.glassFilledTool.GetComponent<BaseTool>().FinishTool();
				if (SaveThePrincePageManager.Instance.uiController.toolsFinishedCount == 6)
				{
					BlockLayer.Show("BlockLayer2");
					StartCoroutine(SaveThePrincePageManager.Instance.uiController.ShowTalkUI());
				}
			}
		}
	}

	public void OpenEyes()
	{
		// The character zooms in over 2s, the open-eyes sprite fades in, then the second dialogue
		// starts and three buttons slide away.
		characterLayer.DOLocalMoveY(-1.5f,2);
		characterLayer.DOScale(Vector3.one*1.3f,2).OnComplete(() => 
		{
			openEyes.DOFade(1,0.5f).OnComplete(() => 
			{
				SaveThePrincePageManager.Instance.uiController.ShowTalkUI2();
				SaveThePrincePageManager.Instance.uiController.btnMap.DOAnchorPosY(200,0.5f);
				SaveThePrincePageManager.Instance.uiController.btnMoreGame.DOAnchorPosY(200,0.5f);
				SaveThePrincePageManager.Instance.uiController.btnProgress.DOAnchorPosX(200,0.5f);
			});
		});
	}
}
