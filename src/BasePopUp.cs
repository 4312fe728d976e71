using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of every popup: grows out of the transform it is opened from, preloads its sprites
/// (OnStart), opens (OnShow), and shrinks back there on Close (OnClose, then onCloseEvent once).
/// Subclasses declare their own Awake/OnEnable/OnDestroy, so only Start and Show are used here.
/// </summary>
public class BasePopUp : BaseView
{
    public UnityEvent onCloseEvent = new UnityEvent();

    protected bool m_isClosing;
    Vector3 m_fromPos;

    public static T Show<T>(string prefabName, Transform from) where T : BasePopUp
    {
        Transform canvas = GameObject.Find("/Canvas").transform;
        T popup = Instantiate(Resources.Load<GameObject>(prefabName)).GetComponent<T>();
        popup.transform.SetParent(canvas);
        popup.transform.SetAsLastSibling();
        popup.m_fromPos = from ? from.position : canvas.position;
        popup.transform.position = popup.m_fromPos;
        popup.transform.localScale = Vector3.zero;
        // Messenger skips the listener once the popup is destroyed.
        Messenger.AddListener("event_unlock_contents", popup.OnUnlockContents);
        return popup;
    }

    void Start()
    {
        StartPreLoad();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        OnStart();
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        transform.DOLocalMove(Vector3.zero, 0.5f);
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() => OnShow());
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    public void Close()
    {
        if (m_isClosing)
        {
            return;
        }
        m_isClosing = true;
        // Killed without completing, so a popup closed while growing never runs OnShow.
        transform.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        transform.DOMove(m_fromPos, 0.4f);
        transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Messenger.RemoveListener("event_unlock_contents", OnUnlockContents);
            OnClose();
            onCloseEvent.Invoke();
            Destroy(gameObject);
        });
    }

    public void CloseDelay(float seconds = 1f)
    {
        StartCoroutine(DelayClose(seconds));
    }

    IEnumerator DelayClose(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Close();
    }

    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            foreach (ToolIconButton button in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                button.Unlock(false);
            }
        }
    }
}
