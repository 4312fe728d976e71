using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A decoration icon: locked ones (isLock, until the decorations are bought) open the store;
/// an unlocked tap raises m_OnClick with this icon and, in a level's second bar, finishToolAction.
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public bool isLock;
    public UnityEvent<GameObject> m_OnClick = new UnityEvent<GameObject>();

    void Start()
    {
        if (!isLock || UnlockManager.instance.IsContentsUnlocked())
        {
            Unlock(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isLock && !UnlockManager.instance.IsContentsUnlocked())
        {
            BasePopUp.Show<IapPopUp>("IapPopUp", transform);
            return;
        }
        m_OnClick.Invoke(gameObject);
        // Popups finish their tool themselves when they close.
        if (GetComponentInParent<BasePopUp>() != null) return;
        LevelUIController ui = GetComponentInParent<LevelUIController>();
        if (ui && ui.finishToolAction != null) ui.finishToolAction();
    }

    // Hides the "Lock" child, if any (at once: no effect is shown).
    public void Unlock(bool showEffect)
    {
        isLock = false;
        Transform lockIcon = transform.Find("Lock");
        if (lockIcon) lockIcon.gameObject.SetActive(false);
    }
}
