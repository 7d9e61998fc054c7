/*
 * Plays particle systems chosen by their GameObject name, through a table built in Awake from the
 * Inspector list; an unknown name does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraVisualEffectsHandler : MonoBehaviour
{
    public ParticleSystem[] particleEffectsList;
    
    protected Dictionary<string, ParticleSystem> particleEffects = new Dictionary<string, ParticleSystem>();

    void Awake() 
    {
        foreach (var effect in particleEffectsList)
        {
            // Dictionary.Add throws on a repeated name.
            particleEffects.Add(effect.name, effect);
        }
    }

    public void PlayEffect (string id) 
    {
        if (!particleEffects.ContainsKey (id))
        {
            return;
        }

        particleEffects [id].Play ();
    }
}
