using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogue bar: a portrait, a line of text and a next button whose tap runs onNext once.
/// </summary>
public class TalkUIController : MonoBehaviour
{
    public Image portrait;
    public Text text;
    public RectTransform btnNext;
    public System.Action onNext;

    public void ShowDialog(string portraitPath, string text)
    {
        gameObject.SetActive(true);
        btnNext.gameObject.SetActive(false);
        portrait.sprite = SpriteLoader.LoadSprite(portraitPath);
        this.text.text = text;
    }

    public void ShowNextBtn()
    {
        btnNext.gameObject.SetActive(true);
        btnNext.localScale = Vector3.zero;
        btnNext.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    public void OnClickNext()
    {
        btnNext.DOKill();
        btnNext.gameObject.SetActive(false);
        // Cleared first: the handler may install the next one.
        System.Action next = onNext;
        onNext = null;
        if (next != null) next();
    }

    public void Hide()
    {
        btnNext.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
