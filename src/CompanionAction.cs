using UnityEngine;

/// <summary>
/// A skill of a companion (or of a boss) done for the entity it serves. A card's attributes come in
/// through attributes; an action may take over its owner's movement while it acts.
/// </summary>
public abstract class CompanionAction : MonoBehaviour
{
    /// <summary>
    /// The card's attributes, e.g. [0] the primary attribute and [1] the secondary one.
    /// </summary>
    public float[] attributes = new float[3];
    public bool useSecondaryAttributeInsteadOfPrimary = false;

    /// <summary>
    /// Set while the served entity's skills are paused.
    /// </summary>
    public bool isPaused = false;

    protected BattleEntity served;
    private BattleEntity _owner;

    /// <summary>
    /// The entity this action belongs to and acts through.
    /// </summary>
    protected BattleEntity owner
    {
        get
        {
            if (_owner == null)
            {
                _owner = GetComponentInParent<BattleEntity>();
            }
            return _owner;
        }
    }

    public bool IsActionOverridingMovement { get; set; }

    /// <summary>
    /// Starts the action in the service of target, the hero for a companion or the boss for a boss
    /// skill.
    /// </summary>
    public virtual void Activate(BattleEntity target)
    {
        served = target;
    }

    /// <summary>
    /// Extra push this action gives its owner's movement on each axis.
    /// </summary>
    public virtual float GetForceX()
    {
        return 0f;
    }

    public virtual float GetForceY()
    {
        return 0f;
    }

    /// <summary>
    /// Pauses or resumes every action serving the entity, except the one given.
    /// </summary>
    public static void SetPausedFor(BattleEntity target, bool paused, CompanionAction except)
    {
        foreach (CompanionAction action in FindObjectsOfType<CompanionAction>())
        {
            if (action.served == target && action != except)
            {
                action.isPaused = paused;
            }
        }
    }
}
