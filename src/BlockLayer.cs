using UnityEngine;

/// <summary>
/// The input blocker: a prefab laid over everything under /Canvas.
/// </summary>
public static class BlockLayer
{
    static GameObject m_layer;

    // While up, taps on world sprites are blocked too (SpriteLayerInputManager).
    public static bool isShowing
    {
        get { return m_layer != null; }
    }

    public static void Show(string prefabName)
    {
        if (m_layer != null) return;
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) return;
        m_layer = Object.Instantiate(prefab);
        GameObject canvas = GameObject.Find("/Canvas");
        if (canvas != null) m_layer.transform.SetParent(canvas.transform, false);
        m_layer.transform.SetAsLastSibling();
    }

    public static void Remove(float delay = 0)
    {
        if (m_layer == null) return;
        Object.Destroy(m_layer, delay);
        m_layer = null;
    }
}
