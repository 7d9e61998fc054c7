using UnityEngine;

/// <summary>
/// Keeps a battle entity where it was, relative to the hero's target, when it started moving. While
/// one of its actions takes over the movement it is left alone, and afterwards it glides back.
/// </summary>
public class FollowingBattleEntityMover : MonoBehaviour
{
    /// <summary>
    /// How fast it closes the distance to its place: the part closed per second.
    /// </summary>
    public float followSharpness = 5f;

    protected bool moving;
    protected Transform followTarget;
    protected Vector3 offset;

    public virtual void StartMoving()
    {
        followTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.targetTransform;
        offset = transform.position - followTarget.position;
        moving = true;
    }

    /// <summary>
    /// The push the entity's actions give it along x.
    /// </summary>
    public virtual float GetForceX()
    {
        float force = 0f;
        foreach (CompanionAction action in GetComponentsInChildren<CompanionAction>())
        {
            force += action.GetForceX();
        }
        return force;
    }

    public virtual float GetForceY()
    {
        float force = 0f;
        foreach (CompanionAction action in GetComponentsInChildren<CompanionAction>())
        {
            force += action.GetForceY();
        }
        return force;
    }

    public virtual void MoveCharacter(Vector3 move)
    {
        transform.position += move;
    }

    protected virtual void LateUpdate()
    {
        if (!moving || followTarget == null)
        {
            return;
        }
        foreach (CompanionAction action in GetComponentsInChildren<CompanionAction>())
        {
            if (action.IsActionOverridingMovement)
            {
                return;
            }
        }
        Vector3 place = followTarget.position + offset;
        MoveCharacter((place - transform.position) * Mathf.Clamp01(followSharpness * Time.deltaTime));
    }
}
