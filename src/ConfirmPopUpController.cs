/*
 * A confirmation popup with a YES and a NO answer. CreateAlert instantiates the "ConfirmPopUp"
 * prefab under the root Canvas, and Show sets the text, subscribes the caller's callback and
 * animates the popup in. A YES or NO click stores the answer in m_result and calls Close, which
 * stops further clicks, animates the popup out, then passes the result to the callback and
 * destroys the popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;

	public Image mask;
    public RectTransform container;
    public Text txtInfo;
    public event Action<bool> OnCallBack;

    private bool m_result = false;

	/// <summary>
	/// Starts the mask fully transparent and the container at zero scale, so Show always animates
	/// in from hidden.
	/// </summary>
	private void Awake()
	{
        instance = this;
		Color color = mask.color;
		color.a = 0;
		mask.color = color;
        container.localScale = Vector3.zero;
	}

    public void Show(string info, Action<bool> callBack)
    {
        // A null or empty info keeps whatever text the prefab already has.
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }

        Messenger.DispatchEvent("event_popup");

        container.localScale = Vector3.zero;
        // The callback is added with +=, so calling Show twice on one popup stacks both callbacks,
        // and both receive the same result.
        OnCallBack += callBack;

        mask.DOFade(0.5f, 0.25f);

        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1, 0.5f);

        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);
    }

	public void OnClickYES()
	{
		// Close sets enabled to false, so this guard turns a second click into a no-op.
		if (enabled)
		{
			m_result = true;
			Close();
		}
	}

	public void OnClickNO()
	{
		if (enabled)
		{
			m_result = false;
			Close();
		}
	}

    void Close()
    {
        enabled = false;

        Button[] btns = GetComponentsInChildren<Button>();
        foreach (var item in btns)
        {
            item.enabled = false;
        }

        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1, 0.5f);

        container.DOScale(0, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart);
        // The mask fade waits 1 s and lasts 0.3 s, so it ends after the container's 0.5 s delay
        // plus 0.7 s scale-out. The callback therefore fires only once the popup is visually gone.
        mask.DOFade(0, 0.3f).SetDelay(1).OnComplete(() =>
        {
            if (OnCallBack != null) OnCallBack(m_result);
            OnCallBack = null;
            Destroy(gameObject);
        });
    }

    public static ConfirmPopUpController CreateAlert()
    {
        RectTransform confirmPopupPrefab = Resources.Load<RectTransform>("ConfirmPopUp");
        // Returns null when the prefab is missing from Resources.
        if (confirmPopupPrefab)
        {
            RectTransform confirmPopup = Instantiate(confirmPopupPrefab);
            confirmPopup.SetParent(GameObject.Find("/Canvas").transform);
            confirmPopup.localScale = Vector3.one;
            confirmPopup.localPosition = Vector3.zero;

            return confirmPopup.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

	private void OnDestroy()
	{
        instance = null;
	}
}
