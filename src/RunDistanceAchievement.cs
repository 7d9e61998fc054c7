/*
 * Adds each run's distance to an achievement total and completes the quest once the total reaches
 * the target.
 */
using System.Collections.Generic;

public class RunDistanceAchievement : AccumulateEventAchievement
{
    public RunDistanceAchievement() : base(GameEvent.RunDone)
    {
    }

    public override void EventOccurred(GameEvent e, object data)
    {
        if (e != this.trackEvent || !this.IsActive)
        {
            return;
        }
        Dictionary<string, int> runData = data as Dictionary<string, int>;
        // Events without a "runningDistance" entry are ignored.
        if (runData == null || !runData.ContainsKey("runningDistance"))
        {
            return;
        }
        // Distances add up across runs: a total of 900 plus a 250 run gives 1150, which completes
        // a target of 1000.
        base.CurrentCount = base.CurrentCount + runData["runningDistance"];
        if (base.CurrentCount >= base.CompletedCount)
        {
            this.QuestCompleted();
        }
    }
}
