/*
 * Loads a prefab by Resources path, puts a copy under parent at the given world position, plays
 * each of its particle systems and destroys it after three seconds; an unknown name does nothing.
 */
using UnityEngine;

/// <summary>
/// One-shot particle effects from Resources prefabs.
/// </summary>
public static class ParticleManager
{
    public static void ParticlePlay(string prefabName, Transform parent, Vector3 position)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) return;
        GameObject particle = Object.Instantiate(prefab);
        particle.transform.SetParent(parent);
        particle.transform.position = position;
        foreach (ParticleSystem system in particle.GetComponentsInChildren<ParticleSystem>())
        {
            system.Play();
        }
        Object.Destroy(particle, 3f);
    }
}
