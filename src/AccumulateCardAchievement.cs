/// <summary>
/// Counts the card-effect events of one card: a CardEffect event adds one when its data is the
/// target string (a GameEventString value).
/// </summary>
public class AccumulateCardAchievement : AccumulateEventAchievement
{
    private readonly string cardTarget;

    public AccumulateCardAchievement(string target) : base(GameEvent.CardEffect)
    {
        cardTarget = target;
    }

    public override void EventOccurred(GameEvent e, object data)
    {
        if (e != trackEvent || !IsActive)
        {
            return;
        }
        if (data == null || data.ToString() != cardTarget)
        {
            return;
        }
        CurrentCount = CurrentCount + 1;
        if (CurrentCount >= CompletedCount)
        {
            QuestCompleted();
        }
    }
}
