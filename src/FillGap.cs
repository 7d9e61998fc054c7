/*
 * Turns the owner's animation event named by eventName into a gap fill, attack sound and
 * CatFillGap card-effect event. Attack re-subscribes the handler, removing it first to avoid
 * duplicates, then runs the base attack unchanged.
 */
using System.Collections;
using Spine;

public class FillGap : AttackAction
{
    public string eventName = "throw";
    protected override IEnumerator Attack()
    {
        
        owner.AnimationTarget.state.Event -= TryFillGap;
        owner.AnimationTarget.state.Event += TryFillGap;
        return base.Attack();
    }

    protected void TryFillGap(AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(eventName))
        {
            SoundManager<GameSoundManager>.instance.PlaySoundOnce(attackAudio);
            // The fill controller is activated and then deactivated within the same event
            // callback.
            SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.ActivateFillGaps();
            SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.DeactivateFillGaps();

            Singleton<EventController>.Instance.EventOccurred(GameEvent.CardEffect, GameEventString.CatFillGap);
        }
    }
}
