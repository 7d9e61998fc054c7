/*
 * Switches a skeleton animation between a looping fly state and a single non-looping play of the
 * same animation. It starts or stops an optional looping sound to match, and IsFlying records
 * which of the two methods ran last.
 */
using UnityEngine;

public class Wings : MonoBehaviour
{
    public bool IsFlying
    {
        get;
        private set;
    }

    public string flyAnimation;

    [FMODUnity.EventRef]
    public string flyingAudio;

    public SkeletonAnimation animationTarget;

    private void Awake()
    {
    }

    public void Fly()
    {
        IsFlying = true;

        animationTarget.state.SetAnimation(0, flyAnimation, true);
        if (!string.IsNullOrEmpty(flyingAudio))
        {
            SoundManager<GameSoundManager>.instance.PlayLoopSounds(flyingAudio);
        }
    }

    public void Idle()
    {
        if (!string.IsNullOrEmpty(flyingAudio))
        {
            SoundManager<GameSoundManager>.instance.StopSound(flyingAudio);
        }

        IsFlying = false;

        // Setting the same animation without looping lets it finish once instead of repeating.
        animationTarget.state.SetAnimation(0, flyAnimation, false);
    }
}
