/*
 * Plays the assigned particle system when PlayParticle is called.
 */
using UnityEngine;

public class LevelEndParticleScript : MonoBehaviour
{
    public ParticleSystem particle;

    public void PlayParticle()
    {
        particle.Play();
    }
}
