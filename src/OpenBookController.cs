/*
 * Runs a dot-to-dot tracing step over the children of num, visited in order and looping back to
 * the first. A drag must start near the current point and counts once it reaches the next; each
 * match lights the next light, fills the circle further and needs a new drag. After the last link
 * the star fades in, the content shrinks away and a flower animation opens the eyes and finishes
 * the book tool. OnShowEnd starts a hand demo that hides on the first valid drag.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OpenBookController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public RectTransform num;
    public Image[] lights;

    public RectTransform hand;
    public Image circle;
    public Image star;
    public Graphic mask;

    public Transform content;

    public SkeletonGraphic flowerSkeleton;
    bool m_isDown;
    int m_currentNumIndex;
    Transform m_currentNum;
    Transform m_nextNum;

    /// <summary>
    /// Invoked from outside; while enabled it carries OnshowEnd, which plays the voice and starts
    /// the hand demo.
    /// </summary>
    public Action OnShowEnd;
    /// <summary>
    /// Cleared on each match and set again in OnEndDrag, so one drag counts at most one link.
    /// </summary>
    bool m_checkEnable = true;

    bool m_isHandHide = false;

    private void OnEnable()
    {
        OnShowEnd += OnshowEnd;
    }

    private void OnDisable()
    {
        OnShowEnd -= OnshowEnd;
    }

    void Start()
    {
        m_currentNum = num.GetChild(0);
    }

    void OnshowEnd()
    {
        AudioManager.Instance.PlaySoundEffect("Voice/Level1/spell", 1, 0);

        hand.gameObject.SetActive(true);
        hand.position = new Vector2(num.GetChild(0).position.x + 0.15f, num.GetChild(0).position.y - 0.15f);
        StartCoroutine(HandMove());
    }

    void HideHand()
    {
        StopCoroutine(HandMove());

        DOTween.Kill(hand);
        hand.gameObject.SetActive(false);
    }

    IEnumerator HandMove()
    {
        for (int i = 0; i < num.childCount; i++)
        {
            DOTween.Kill(hand);

            // Each step moves the hand to the next point in 1 s, and the last step returns to
            // child 0. The 1.3 s wait lets each move finish.
            if (i < num.childCount - 1)
            {
                hand.DOMove(new Vector2(num.GetChild(i + 1).position.x + 0.15f, num.GetChild(i + 1).position.y - 0.15f), 1).SetEase(Ease.Linear);
            }
            else
            {
                hand.DOMove(new Vector2(num.GetChild(0).position.x + 0.15f, num.GetChild(0).position.y - 0.15f), 1).SetEase(Ease.Linear);
            }

            yield return new WaitForSeconds(1.3f);
        }

        hand.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!this.enabled || m_isDown || !m_checkEnable || m_currentNumIndex >= num.childCount)
        {
            return;
        }

        Vector3 touchDownMousePos = new Vector3();
        // Converts the screen point to a world point on this RectTransform's plane through
        // Camera.main, so it can be compared with the points' world positions.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.transform as RectTransform, eventData.position, Camera.main, out touchDownMousePos);
        Transform target = CheckDragRegion(touchDownMousePos);
        if (target == null)
        {
            return;
        }

        lights[m_currentNumIndex].DOFade(1, 0.5f);
        m_isDown = true;

        m_nextNum = target;

        if (!m_isHandHide)
        {
            HideHand();
            m_isHandHide = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!this.enabled || !m_isDown || !m_checkEnable)
        {
            return;
        }

        Vector3 touchDownMousePos = new Vector3();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.transform as RectTransform, eventData.position, Camera.main, out touchDownMousePos);

        bool match = CheckDragTarget(touchDownMousePos);

        if (match)
        {
            AudioManager.Instance.PlaySoundEffect("Effect/ding", 1, 0);

            m_checkEnable = false;

            m_currentNumIndex++;
            // Each link adds one sixth, so with six points the sixth link fills the circle: 6 ×
            // 1/6 = 1.
            circle.fillAmount = (1f / 6) * m_currentNumIndex;

            // Past the last point m_currentNum is left unchanged, and the index guard in
            // OnBeginDrag refuses new drags.
            if (m_currentNumIndex < num.childCount)
            {
                lights[m_currentNumIndex].DOFade(1, 1);
                m_currentNum = num.GetChild(m_currentNumIndex);
            }

            if (m_currentNumIndex == num.childCount)
            {
                // Blocks input for the finish: a 1 s star fade, then a 0.5 s delay and a 0.5 s
                // shrink, and then the mask fades and the flower plays.
                BlockLayer.Show("BlockLayer2");

                star.DOFade(1, 1).OnComplete(()=> 
                {
                    ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
                    AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash", 1, 0);

                    content.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(0.5f).OnComplete(() =>
                    {
                        mask.DOFade(0, 0.5f);
                        PlayFlowerAnim();
                    });
                }); 
            }
        }
    }

    void PlayFlowerAnim()
    {
        flowerSkeleton.transform.localScale = Vector3.zero;
        flowerSkeleton.gameObject.SetActive(true);
        flowerSkeleton.transform.DOScale(Vector3.one * 0.6f, 1);

        AudioManager.Instance.PlaySoundEffect("Effect/Magic Transition", 1, 0);
        flowerSkeleton.AnimationState.SetAnimation(0, "animation", false);
        flowerSkeleton.AnimationState.Complete += delegate (Spine.TrackEntry track) { SaveThePrincePageManager.Instance.pageViewController.OpenEyes(); SaveThePrincePageManager.Instance.uiController.bookTool.GetComponent<BaseTool>().FinishTool();
        };
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!this.enabled || !m_isDown)
        {
            return;
        }

        m_isDown = false;
        m_checkEnable = true;
    }

    bool CheckPointInDis(Vector3 point1, Vector3 point2, float distance)
    {
        Vector3 dis = point1 - point2;
        // Only x and y count. The squared distance is compared directly with the given value, so
        // 0.08 admits points within about 0.28 units.
        float sqrDis = (dis.x * dis.x) + (dis.y * dis.y);
        if (sqrDis < distance)
        {
            return true;
        }
        return false;
    }

    Transform CheckDragRegion(Vector3 touchDownMousePos)
    {
        if (CheckPointInDis(touchDownMousePos, m_currentNum.position, 0.08f))
        {
            // From the last point the target wraps to child 0; with six points, index 5 targets
            // child 0.
            if (m_currentNumIndex + 1 < num.childCount)
            {
                return num.GetChild(m_currentNumIndex + 1);
            }
            else
            {
                return num.GetChild(0);
            }
        }

        return null;
    }

    bool CheckDragTarget(Vector3 touchDownMousePos)
    {
        // With no target set yet, as before any drag has begun, there is no match.
        if (m_nextNum == null)
        {
            return false;
        }

        if (CheckPointInDis(touchDownMousePos, m_nextNum.position, 0.08f))
        {
            return true;
        }

        return false;
    }
}
