using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of the level tools: hooks its UGUIDrag (if any), plays the drag sounds, swaps the default
/// image for the tool's animation, and counts itself once in the level's LevelUIController.
/// </summary>
public class BaseTool : MonoBehaviour, IPointerClickHandler
{
    // The tool selected by a tap (the shampoo with its hand).
    public static BaseTool currentTool;

    [Header("Tool Images")]
    public Image tool_default_Image;
    public Image tool_top_img;
    // Holds the Animator shown in place of the default image by changeToolAnim.
    public Transform toolSkeleton;
    [HideInInspector] public Sprite cacheDefaultSprite;
    [HideInInspector] public Vector3 cacheTopImagPos;
    // Read by ResetStatus overrides: keep what the tool did through a reset.
    public bool keepStatus;

    [Header("Sound Effect")]
    public AudioClip startDragSound;
    public AudioClip dragingToolSound;
    public AudioClip endDragSound;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string endDragSoundPath;
    // Played on every drag begin while set.
    public string startDragVoicePath;

    public UnityEvent m_OnToolStart = new UnityEvent();
    public UnityEvent m_OnToolEnd = new UnityEvent();
    // Raised by the first FinishTool, after the tool is counted.
    public UnityEvent m_OnToolFinish = new UnityEvent();

    // Raised when a non-looping changeToolAnim reaches its end.
    public Action<BaseTool> animationFinishAction;

    protected UGUIDrag m_drag;
    protected string m_dragingToolSoundId;

    bool m_isFinished;
    IEnumerator m_animWait;

    public UGUIDrag drager
    {
        get
        {
            if (m_drag == null) m_drag = GetComponent<UGUIDrag>();
            return m_drag;
        }
    }

    protected virtual void Start()
    {
        if (tool_default_Image) cacheDefaultSprite = tool_default_Image.sprite;
        if (tool_top_img) cacheTopImagPos = tool_top_img.transform.localPosition;
        m_drag = GetComponent<UGUIDrag>();
        if (m_drag)
        {
            m_drag.OnBeginDragAction += OnDragToolBegin;
            m_drag.OnDragAction += OnDragTool;
            m_drag.OnEndDragAction += OnDragToolEnd;
            m_drag.OnTweenOverAction += OnDragToolTweenOver;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickTool();
    }

    protected virtual void OnClickTool()
    {
    }

    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        PlaySound(startDragSound, startDragSoundPath);
        if (!string.IsNullOrEmpty(startDragVoicePath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragVoicePath);
        }
        if (dragingToolSound)
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound, 1, true);
        }
        else if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true);
        }
    }

    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
    }

    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
            m_dragingToolSoundId = null;
        }
        PlaySound(endDragSound, endDragSoundPath);
    }

    protected virtual void OnDragToolTweenOver(UGUIDrag drag)
    {
    }

    void PlaySound(AudioClip clip, string path)
    {
        if (clip) AudioManager.Instance.PlaySoundEffect(clip);
        else if (!string.IsNullOrEmpty(path)) AudioManager.Instance.PlaySoundEffect(path);
    }

    /// <summary>
    /// Counts the tool once in the LevelUIController above it, then raises m_OnToolFinish once;
    /// later calls do nothing.
    /// </summary>
    public void FinishTool()
    {
        if (m_isFinished) return;
        m_isFinished = true;
        // Walks the parents by hand, so a tool hidden just before finishing is still counted.
        for (Transform t = transform; t != null; t = t.parent)
        {
            LevelUIController ui = t.GetComponent<LevelUIController>();
            if (ui)
            {
                ui.AddFinishedTool(this);
                break;
            }
        }
        m_OnToolFinish.Invoke();
    }

    public virtual void ResetStatus()
    {
    }

    public virtual void InitStatus()
    {
    }

    Transform AnimTarget
    {
        get { return tool_default_Image ? tool_default_Image.transform : transform; }
    }

    // The selected tool's wiggle, stopped by ResetAnim.
    public void PlayRotateAnim()
    {
        Transform t = AnimTarget;
        t.DOKill();
        t.localEulerAngles = new Vector3(0, 0, -10);
        t.DOLocalRotate(new Vector3(0, 0, 10), 0.4f).SetLoops(-1, LoopType.Yoyo);
    }

    public void ResetAnim()
    {
        Transform t = AnimTarget;
        t.DOKill();
        t.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Shows toolSkeleton (its Animator restarts) in place of the default image, or stops it and
    /// shows the image again.
    /// </summary>
    public void changeToolAnim(bool play = true, bool loop = false)
    {
        if (m_animWait != null)
        {
            StopCoroutine(m_animWait);
            m_animWait = null;
        }
        if (tool_default_Image) tool_default_Image.enabled = !play;
        if (!toolSkeleton) return;
        if (play && toolSkeleton.gameObject.activeSelf) toolSkeleton.gameObject.SetActive(false);
        toolSkeleton.gameObject.SetActive(play);
        if (play && !loop)
        {
            m_animWait = WaitAnimEnd(toolSkeleton.GetComponent<Animator>());
            StartCoroutine(m_animWait);
        }
    }

    IEnumerator WaitAnimEnd(Animator anim)
    {
        yield return null;
        while (anim && anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }
        m_animWait = null;
        if (animationFinishAction != null) animationFinishAction(this);
    }
}
