/*
 * Plays the listed particle systems whenever this object is enabled, and stops them when it is
 * disabled.
 */
using UnityEngine;

public class PlayOnAwake : MonoBehaviour
{
    public ParticleSystem[] particlesToPlay;

    void OnEnable()
    {
        particlesToPlay.OptionalPlayParticles();
    }

    void OnDisable()
    {
        particlesToPlay.OptionalStopParticles();
    }
}
