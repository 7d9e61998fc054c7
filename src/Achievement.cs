using UnityEngine;

/// <summary>
/// One achievement: a goal count, the progress toward it, and the reward for it. It counts only
/// while active, that is while not completed and after its prerequisite achievement (if any) is
/// completed.
/// </summary>
public class Achievement
{
    private Sprite icon;
    private string nameKey;
    private string descriptionKey;
    private string prerequisite;
    private TaskType taskType;
    private string target;
    private ResourceType rewardType;
    private string rewardId;
    private int rewardAmount;

    public AchievementManagerBase manager { get; internal set; }

    public string Id { get; private set; }

    public int CurrentCount { get; protected set; }

    public int CompletedCount { get; private set; }

    public bool IsActive { get; private set; }

    public bool IsAchievementCompleted { get; private set; }

    public bool IsAchievementClaimed { get; private set; }

    public void SetData(string id, Sprite icon, string nameKey, string descriptionKey, int goal, string prerequisite, TaskType taskType, string target)
    {
        this.Id = id;
        this.icon = icon;
        this.nameKey = nameKey;
        this.descriptionKey = descriptionKey;
        this.CompletedCount = goal;
        this.prerequisite = prerequisite;
        this.taskType = taskType;
        this.target = target;
    }

    public void SetRewardData(ResourceType type, string id, int amount)
    {
        this.rewardType = type;
        this.rewardId = id;
        this.rewardAmount = amount;
    }

    public void SetCompletedCount(int goal)
    {
        CompletedCount = goal;
    }

    /// <summary>
    /// Progress as the server keeps it; a claimed achievement, or one at its goal, is completed.
    /// </summary>
    public void SetProgressData(int progress, bool claimed)
    {
        CurrentCount = progress;
        IsAchievementClaimed = claimed;
        IsAchievementCompleted = claimed || progress >= CompletedCount;
    }

    public void ResetProgressData()
    {
        CurrentCount = 0;
        IsAchievementCompleted = false;
        IsAchievementClaimed = false;
    }

    /// <summary>
    /// Decides whether the achievement counts; subclasses register their events when it does.
    /// </summary>
    public virtual void Activate()
    {
        IsActive = !IsAchievementCompleted && IsPrerequisiteCompleted();
    }

    public virtual void EventOccurred(GameEvent e, object data)
    {
    }

    /// <summary>
    /// Marks the goal reached, stops counting, tells the manager, and starts the achievements that
    /// waited for this one.
    /// </summary>
    protected void QuestCompleted()
    {
        if (IsAchievementCompleted)
        {
            return;
        }
        IsAchievementCompleted = true;
        IsActive = false;
        if (manager == null)
        {
            return;
        }
        manager.AchievementCompleted(this);
        foreach (Achievement next in manager.GetAchievements())
        {
            if (!next.IsActive && !next.IsAchievementCompleted && next.prerequisite == Id)
            {
                next.Activate();
            }
        }
    }

    private bool IsPrerequisiteCompleted()
    {
        if (string.IsNullOrEmpty(prerequisite) || manager == null)
        {
            return true;
        }
        Achievement before = manager.GetAchievement(prerequisite);
        return before == null || before.IsAchievementCompleted;
    }
}
