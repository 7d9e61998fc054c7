using System.Linq;

/// <summary>
/// The goals of one PVE level (目标, one value per star). A level of type Event counts each
/// occurrence of its event (事件) from the moment the mission is built; the mission is totally
/// completed once the count reaches the highest goal, judged once a frame by Update. Distance and
/// score goals are not counted here.
/// </summary>
public class Mission
{
    protected LevelData levelData;

    protected int currentCount;

    public bool IsTotallyCompleted { get; protected set; }

    public Mission(LevelData levelData)
    {
        this.levelData = levelData;
        Singleton<EventController>.Instance.EventListeners += new EventController.ReceivedEvent(this.EventOccurred);
    }

    public virtual void Update()
    {
        if (!this.IsTotallyCompleted && this.IsCounted())
        {
            this.IsTotallyCompleted = this.currentCount >= this.GetHighestGoal();
        }
    }

    internal void StopCounting()
    {
        Singleton<EventController>.Instance.EventListeners -= new EventController.ReceivedEvent(this.EventOccurred);
    }

    protected virtual void EventOccurred(GameEvent e, object data)
    {
        if (this.levelData.类型 == LevelType.Event && e == this.levelData.事件)
        {
            this.currentCount++;
        }
    }

    protected virtual bool IsCounted()
    {
        return this.levelData.类型 == LevelType.Event;
    }

    protected int GetHighestGoal()
    {
        return this.levelData.目标 == null || this.levelData.目标.Length == 0 ? 0 : this.levelData.目标.Max();
    }
}
