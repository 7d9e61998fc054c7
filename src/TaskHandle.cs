/// <summary>
/// Reward states the server reports for tasks and for a level's first-clear reward. A reward not
/// claimed yet keeps the mark 0 (CanReward); a claimed one is marked Rewarded.
/// </summary>
public class TaskHandle
{
    public enum TaskGetRewardState
    {
        CanReward = 0,
        Rewarded = 1
    }
}
