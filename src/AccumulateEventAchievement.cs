/// <summary>
/// Counts one kind of event: each occurrence of trackEvent adds one.
/// </summary>
public class AccumulateEventAchievement : Achievement
{
    protected GameEvent trackEvent;

    public AccumulateEventAchievement(GameEvent trackEvent)
    {
        this.trackEvent = trackEvent;
    }

    public override void Activate()
    {
        base.Activate();
        // The base Activate sets IsActive only when the achievement is uncompleted and its
        // prerequisite is done. Without a manager, nothing registers, so no events ever arrive.
        if (IsActive && manager != null)
        {
            manager.AddListenerForEvent(trackEvent, this);
        }
    }

    public override void EventOccurred(GameEvent e, object data)
    {
        if (e != trackEvent || !IsActive)
        {
            return;
        }
        CurrentCount = CurrentCount + 1;
        // With a goal of 3, the third event completes the achievement. QuestCompleted then clears
        // IsActive, so later events stop at the check above.
        if (CurrentCount >= CompletedCount)
        {
            QuestCompleted();
        }
    }
}
