using System;
using UnityEngine;

/// <summary>
/// Owned products, map progress and the rating flag, all saved in PlayerPrefs.
/// </summary>
public class UnlockManager
{
    public static UnlockManager instance = new UnlockManager();

    // Product ids; the launch sets them from AppConfigs.
    public static string full_version = AppConfigs.Iapid_unlockall;
    public static string all_content = AppConfigs.Iapid_decoration;
    public static string all_level = AppConfigs.Iapid_level;
    public static string no_ads = AppConfigs.Iapid_ads;

    // The level the map's sign stands on (1-based).
    public static int currentLv = 1;

    public void Init()
    {
        currentLv = PlayerPrefs.GetInt("currentLv", 1);
        PluginManager.Instance.IsAdRemovedByIAP = IsOwned(no_ads) || IsOwned(full_version);
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("currentLv", currentLv);
    }

    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("unlockMapLevel", 1);
    }

    // Keeps the highest level reached.
    public void SetUnlockMapLevel(int level)
    {
        if (level > GetUnlockMapLevel()) PlayerPrefs.SetInt("unlockMapLevel", level);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("rateused", 0) == 1;
    }

    public void SetRateused()
    {
        PlayerPrefs.SetInt("rateused", 1);
    }

    bool IsOwned(string productId)
    {
        return PlayerPrefs.GetInt("iap_" + productId, 0) == 1;
    }

    public bool IsContentsUnlocked()
    {
        return IsOwned(all_content) || IsOwned(full_version);
    }

    public bool IsLevelsUnlocked()
    {
        return IsOwned(all_level) || IsOwned(full_version);
    }

    // Buys through the billing plugin; a paid product is saved and announced.
    public void Purchase(string productId, Action<bool> done)
    {
        PluginManager.Instance.Purchase(productId, delegate (bool paid)
        {
            if (paid)
            {
                PlayerPrefs.SetInt("iap_" + productId, 1);
                bool full = productId == full_version;
                if (full || productId == no_ads) PluginManager.Instance.IsAdRemovedByIAP = true;
                if (full || productId == all_content) Messenger.DispatchEvent("event_unlock_contents");
                if (full || productId == all_level) Messenger.DispatchEvent("event_unlock_levels");
            }
            if (done != null) done(paid);
        });
    }
}
