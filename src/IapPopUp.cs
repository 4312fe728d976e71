using UnityEngine;

/// <summary>
/// The store: the four products of UnlockManager, bought through the billing plugin. An approved
/// buy closes the store (UnlockManager announces the unlock); a refused one changes nothing.
/// </summary>
public class IapPopUp : BasePopUp
{
    bool m_isBuying;

    public void OnClickFullVersion() { Buy(UnlockManager.full_version); }
    public void OnClickAllContent() { Buy(UnlockManager.all_content); }
    public void OnClickAllLevel() { Buy(UnlockManager.all_level); }
    public void OnClickNoAds() { Buy(UnlockManager.no_ads); }

    void Buy(string productId)
    {
        // One purchase at a time.
        if (m_isBuying || m_isClosing)
        {
            return;
        }
        m_isBuying = true;
        UnlockManager.instance.Purchase(productId, ok =>
        {
            m_isBuying = false;
            if (ok && this)
            {
                Close();
            }
        });
    }
}
