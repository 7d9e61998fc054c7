using System;
using UnityEngine;

/// <summary>
/// Plays an animation of the entity it belongs to when a collider enters its trigger and passes the
/// filter (any collider when there is no filter).
/// </summary>
public class PlayAnimationOnTriggerEnter : MonoBehaviour
{
    public string animationName;

    public Func<Collider, bool> ShouldReactFilter;

    void OnTriggerEnter(Collider coll)
    {
        if (ShouldReactFilter != null && !ShouldReactFilter(coll))
        {
            return;
        }
        BattleEntity entity = GetComponentInParent<BattleEntity>();
        if (entity != null)
        {
            entity.PlayAnimation(animationName, false, 0.3f);
        }
    }
}
