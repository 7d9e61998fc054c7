/// <summary>
/// The mission of a boss level: totally completed once the boss is killed.
/// </summary>
public class KillBossMission : Mission
{
    public KillBossMission(LevelData levelData) : base(levelData)
    {
    }

    protected override void EventOccurred(GameEvent e, object data)
    {
        if (e == GameEvent.BossKilled)
        {
            this.currentCount++;
        }
    }

    public override void Update()
    {
        if (!this.IsTotallyCompleted)
        {
            this.IsTotallyCompleted = this.currentCount > 0;
        }
    }
}
