/*
 * Runs medicine making in two phases. A hand demo moves from herbs to the bowl, and each herb
 * dropped on the bowl spins, shows its piece in the bowl and is sent back. After the third herb,
 * herb dragging stops and the stick glides to its drag zone. The hand and a slider then appear.
 * Each MakeMedicine call raises the slider, shrinks the herbs and lifts the juice. A full slider
 * closes the popup and swaps the herb tool for the medicine tool.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HerbPopup : BasePopUp
{
    public Transform hand;
    public Transform herbsContainer;
    public Transform bowl;
    public Transform stick;

    public Transform herbContent;

    public Transform juice;

    public Slider slider;

    int m_herbCount = 0;
    int m_moveCount = 0;

    bool m_isComplete = false;

    /// <summary>
    /// Subscribes to every herb's begin-drag, so the first drag of any herb can hide the demo hand.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < herbsContainer.childCount; i++)
        {
            herbsContainer.GetChild(i).GetComponent<SpriteDrag>().OnBeginDragAction += OnBeginDragAction;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        StartCoroutine(ShowHand());

        AudioManager.Instance.PlaySoundEffect("Voice/Level1/herbs", 1, 0);
    }

    IEnumerator ShowHand()
    {
        // Demonstrates only half the herbs, e.g. 3 of 6 children. Each 2 s move is followed by a
        // 2.5 s wait, leaving a 0.5 s gap.
        for (int i = 0; i < herbsContainer.childCount / 2; i++)
        {
            hand.gameObject.SetActive(true);

            hand.position = herbsContainer.GetChild(i).position;
            hand.DOMove(bowl.position, 2).OnComplete(()=> 
            {
                hand.gameObject.SetActive(false);
            });

            yield return new WaitForSeconds(2.5f);
        }
    }

    void OnBeginDragAction(SpriteDrag drag)
    {
        // The hand is hidden by zero alpha rather than by deactivation, so the demo coroutine can
        // keep moving it unseen. Every herb is then unsubscribed, so this runs once.
        SpriteRenderer renderer = hand.GetComponent<SpriteRenderer>();
        Color currentColor = renderer.color;
        currentColor.a = 0;
        renderer.color = currentColor;

        for (int i = 0; i < herbsContainer.childCount; i++)
        {
            herbsContainer.GetChild(i).GetComponent<SpriteDrag>().OnBeginDragAction -= OnBeginDragAction;
        }
    }

    public void OnHerbHover(SpriteCollisionTriggerTool tool)
    {
        tool.GetComponent<SpriteDrag>().canDrag = false;

        m_herbCount++;

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);

        tool.transform.DOScale(Vector3.one, 0.5f);
        // The rest waits for the 0.5 s spin, so the bowl piece appears as the herb lands.
        tool.transform.DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360).OnComplete(()=> 
        {
            tool.cols[0].gameObject.GetComponent<SpriteRenderer>().enabled = true;

            Vector3 pos = tool.cols[0].transform.position;
            // Each revealed piece gets a lower z than the one before: -1, -2, -3 for the first
            // three herbs.
            pos.z = -m_herbCount;
            tool.cols[0].transform.position = pos;

            ParticleSystem prefab = Instantiate(Resources.Load<ParticleSystem>("StepParticle"));
            prefab.transform.SetParent(transform);
            prefab.transform.position = pos;

            SpriteDrag drag = tool.GetComponent<SpriteDrag>();
            drag.backEffect = SpriteDrag.DragBackEffect.Destroy;
            drag.BackPosition();

            // The third herb ends the first phase: every herb's SpriteDrag is disabled and the
            // stick is moved into place.
            if (m_herbCount == 3)
            {
                for (int i = 0; i < herbsContainer.childCount; i++)
                {
                    herbsContainer.GetChild(i).GetComponent<SpriteDrag>().enabled = false;

                    Vector3 dragZonePos = stick.GetComponent<SpriteDragTool>().dragZone.bounds.center;

                    Sequence s = DOTween.Sequence();
                    s.Append(stick.DOMove(new Vector3(stick.position.x + 0.5f, dragZonePos.y + 1f, stick.position.z), 0.3f));
                    s.Append(stick.DOMove(new Vector3(dragZonePos.x, dragZonePos.y + 0.5f, stick.position.z), 0.3f));
                    s.Append(stick.DOMove(dragZonePos, 1)).OnComplete(()=> 
                    {
                        stick.GetComponent<Collider2D>().enabled = true;
                        hand.gameObject.SetActive(true);

                        SpriteRenderer handRenderer = hand.GetComponent<SpriteRenderer>();
                        Color handColor = handRenderer.color;
                        // Alpha goes back to 1 because the first herb drag set it to 0.
                        handColor.a = 1;
                        handRenderer.color = handColor;

                        hand.DOMoveY(dragZonePos.y + 0.5f, 0.8f).SetLoops(-1, LoopType.Yoyo);

                        slider.transform.localScale = Vector3.zero;
                        slider.gameObject.SetActive(true);
                        slider.transform.DOScale(Vector3.one * 0.8f, 0.8f).SetEase(Ease.OutBack);
                    });
                }
            }
        });
    }

    public void MakeMedicine(SpriteDragTool tool)
    {
        if (m_isComplete)
        {
            return;
        }

        // Stepping by 0.25 from 0 reaches exactly 100 after 400 calls, since 0.25 is exact in
        // float. m_isComplete stops later calls from repeating the finish.
        if (slider.value == 100)
        {
            tool.GetComponent<SpriteDrag>().canDrag = false;
            m_isComplete = true;

            stick.GetComponent<Collider2D>().enabled = false;

            // The tool swap waits for the close event, so it happens only when CloseDelay closes
            // the popup.
            onCloseEvent.AddListener(() => 
            {
                SaveThePrincePageManager.Instance.uiController.herbTool.gameObject.SetActive(false);
                SaveThePrincePageManager.Instance.uiController.medicineTool.gameObject.SetActive(true);
                SaveThePrincePageManager.Instance.uiController.herbTool.GetComponent<BaseTool>().FinishTool();
            });

            ParticleManager.ParticlePlay("PopupParticle", transform, transform.position);
            AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash", 1, 0);
            CloseDelay(1);

            return;
        }

        m_moveCount++;

        // On each call the herbs scale by 0.998 and sink 0.0015, while the juice rises 0.001. Over
        // 400 calls that comes to about 0.45 of the starting scale, 0.6 down and 0.4 up.
        herbContent.localScale = herbContent.localScale * 0.998f;
        herbContent.transform.position = new Vector3(herbContent.transform.position.x, herbContent.transform.position.y - 0.0015f, herbContent.transform.position.z);

        juice.transform.position = new Vector3(juice.transform.position.x, juice.transform.position.y + 0.001f, juice.transform.position.z);
        slider.value += 0.25f;
    }
}
