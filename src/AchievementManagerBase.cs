using System.Collections.Generic;

/// <summary>
/// Holds the achievements and routes the game's events to them. An achievement registers for the
/// events it counts (AddListenerForEvent, once per event however often it asks), and an event
/// reaches only the achievements registered for it, each once.
/// </summary>
public abstract class AchievementManagerBase
{
    protected List<Achievement> achievements = new List<Achievement>();

    protected Dictionary<GameEvent, List<Achievement>> ingameEventListeners = new Dictionary<GameEvent, List<Achievement>>();

    protected AchievementManagerBase()
    {
        Singleton<EventController>.Instance.EventListeners += EventOccurred;
    }

    /// <summary>
    /// Adding an achievement that is already held changes nothing; one with the id of a held one
    /// takes its place.
    /// </summary>
    public void AddAchievement(Achievement a)
    {
        if (a == null || achievements.Contains(a))
        {
            return;
        }
        Achievement sameId = GetAchievement(a.Id);
        if (sameId != null)
        {
            achievements[achievements.IndexOf(sameId)] = a;
        }
        else
        {
            achievements.Add(a);
        }
        a.manager = this;
    }

    public Achievement GetAchievement(string id)
    {
        foreach (Achievement a in achievements)
        {
            if (a.Id == id)
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// A copy, in the order the achievements were added.
    /// </summary>
    public List<Achievement> GetAchievements()
    {
        return new List<Achievement>(achievements);
    }

    /// <summary>
    /// Rebuilds the event routing: every achievement is activated again and registers for its
    /// events if it is still counting.
    /// </summary>
    public void InitializeAchievements()
    {
        ingameEventListeners.Clear();
        foreach (Achievement a in GetAchievements())
        {
            a.Activate();
        }
    }

    public void AddListenerForEvent(GameEvent e, Achievement a)
    {
        List<Achievement> listeners;
        if (!ingameEventListeners.TryGetValue(e, out listeners))
        {
            listeners = new List<Achievement>();
            ingameEventListeners[e] = listeners;
        }
        if (!listeners.Contains(a))
        {
            listeners.Add(a);
        }
    }

    public virtual void AchievementCompleted(Achievement a)
    {
    }

    public virtual void AchievementStateChanged()
    {
    }

    protected virtual void EventOccurred(GameEvent e, object data)
    {
        List<Achievement> listeners;
        if (!ingameEventListeners.TryGetValue(e, out listeners))
        {
            return;
        }
        // A copy, because completing an achievement may activate others while this runs.
        foreach (Achievement a in listeners.ToArray())
        {
            a.EventOccurred(e, data);
        }
    }
}
