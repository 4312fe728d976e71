using DG.Tweening;
using UnityEngine;

/// <summary>
/// A UI element that pops in with show(); Effect.DisAppearUI scales it out.
/// </summary>
public class UIEffect : MonoBehaviour
{
    public void show()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
}
