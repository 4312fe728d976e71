using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen: kept across the load, it loads the scene after the seconds and removes
/// itself once the new scene has started.
/// </summary>
public class Loading : MonoBehaviour
{
    public static string prevSceneName;

    static Loading m_current;

    // True while a loading screen is up (GamePageManager waits for it).
    public static bool isLoading
    {
        get { return m_current != null; }
    }

    public static void Create(string scene, float seconds)
    {
        // One load at a time: a second tap during a load does nothing.
        if (isLoading) return;

        prevSceneName = SceneManager.GetActiveScene().name;
        GameObject prefab = Resources.Load<GameObject>("Loading");
        GameObject go = prefab ? Instantiate(prefab) : new GameObject("Loading");
        DontDestroyOnLoad(go);
        m_current = go.AddComponent<Loading>();
        m_current.StartCoroutine(m_current.Load(scene, seconds));
    }

    IEnumerator Load(string scene, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        SceneManager.LoadScene(scene);
        while (SceneManager.GetActiveScene().name != scene) yield return null;
        // One more frame so the new scene's Start has run.
        yield return null;
        m_current = null;
        Destroy(gameObject);
    }
}
