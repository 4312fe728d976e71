using UnityEngine;

/// <summary>
/// A particle effect on the UI: Play() plays every ParticleSystem under it.
/// </summary>
public class Particle2DUGUI : MonoBehaviour
{
    public void Play()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
        }
    }
}
