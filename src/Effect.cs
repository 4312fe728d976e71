using DG.Tweening;
using UnityEngine;

/// <summary>
/// Page-wide UI effects.
/// </summary>
public static class Effect
{
    // Scales out every UIEffect element under /Canvas (the home buttons before a load).
    public static void DisAppearUI()
    {
        GameObject canvas = GameObject.Find("/Canvas");
        if (canvas == null) return;
        foreach (UIEffect ui in canvas.GetComponentsInChildren<UIEffect>())
        {
            ui.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
        }
    }
}
