using System.Collections.Generic;

/// <summary>
/// The hero with the card boosters of the run. Its skills (the actions serving it) can be paused;
/// pauses nest, so each pause needs its own resume.
/// </summary>
public class BoostablePlayerCharacter : PlayerCharacter
{
    /// <summary>
    /// Boosters that dress the companions and carriers the hero calls.
    /// </summary>
    public List<Booster> customizationBoosters = new List<Booster>();

    public bool isTrappedBySpiderNet = false;

    /// <summary>
    /// Set once a saver has caught the hero over a gap.
    /// </summary>
    public bool hasSaved = false;

    /// <summary>
    /// Free revives the hero's skills have granted; one is used before any paid revive is offered.
    /// </summary>
    public int freeResurrectCount = 0;

    public string runAnimation;

    public bool IsRunning { get; protected set; }

    /// <summary>
    /// The run has started: the hero runs, its run animation looping.
    /// </summary>
    public void StartRunning()
    {
        IsRunning = true;
        CurrentState = CharacterState.Running;
        PlayAnimation(runAnimation, true);
    }

    /// <summary>
    /// Brings the dead hero back at full health and shown, free of any carrier's reservation, and
    /// running again; backToTarget also puts it back where the player target is (out of the gap it
    /// fell into).
    /// </summary>
    public void Resurrect(bool backToTarget)
    {
        WakeUp();
        ShowVisuals(true);
        IsReservedForCarrying = false;
        if (backToTarget && SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            transform.position = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.GetTargetPosition();
        }
        StartRunning();
    }

    public void ReleasePlayerBySpiderNet()
    {
        isTrappedBySpiderNet = false;
    }
}
