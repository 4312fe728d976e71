using System;
using UnityEngine;

/// <summary>
/// The rate prompt: rating opens the store page and is remembered (UnlockManager.GetRateused);
/// later (Close) just closes.
/// </summary>
public class RateUsWhy : BasePopUp
{
    // Placeholder store page.
    const string STORE_URL = "market://details?id=com.example.kidsgame";

    public static RateUsWhy ShowRateUsWhy(Transform parent, Action onClose)
    {
        RateUsWhy popup = Show<RateUsWhy>("RateUsWhy", parent);
        popup.transform.SetParent(parent);
        if (onClose != null)
        {
            popup.onCloseEvent.AddListener(() => onClose());
        }
        return popup;
    }

    public void OnClickRate()
    {
        Application.OpenURL(STORE_URL);
        UnlockManager.instance.SetRateused();
        Close();
    }
}
