/// <summary>
/// Counts copper, silver and gold diamond pickups toward an achievement, one per pickup whatever
/// the tier, and completes the quest once the count reaches the target.
/// </summary>
public class CollectDiamondsAchievement : Achievement
{
    public CollectDiamondsAchievement()
    {
    }

    public override void Activate()
    {
        base.Activate();
        // base.Activate can leave the achievement inactive, and then no listeners are added.
        if (!this.IsActive)
        {
            return;
        }
        this.manager.AddListenerForEvent(GameEvent.CopperDiamondCollected, this);
        this.manager.AddListenerForEvent(GameEvent.SilverDiamondCollected, this);
        this.manager.AddListenerForEvent(GameEvent.GoldDiamondCollected, this);
    }

    public override void EventOccurred(GameEvent e, object data)
    {
        if (!this.IsActive)
        {
            return;
        }
        // The event type is not checked, so each event delivered here while active adds one.
        base.CurrentCount = base.CurrentCount + 1;
        if (base.CurrentCount >= base.CompletedCount)
        {
            this.QuestCompleted();
        }
    }
}
