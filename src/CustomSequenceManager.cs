using System.Collections.Generic;

/// <summary>
/// Keeps which custom sequences (the guided tutorials) are running, by name, and passes the
/// tutorial events the screens report on to whoever listens.
/// </summary>
public class CustomSequenceManager : Singleton<CustomSequenceManager>
{
    public delegate void CustomSequenceEvent(string eventName);

    public event CustomSequenceEvent CustomSequenceEventListeners;

    private readonly HashSet<string> activeSequences = new HashSet<string>();

    public void StartCustomSequence(string sequenceName)
    {
        activeSequences.Add(sequenceName);
    }

    public void EndCustomSequence(string sequenceName)
    {
        activeSequences.Remove(sequenceName);
    }

    public bool IsCustomSequenceActive(string sequenceName)
    {
        return activeSequences.Contains(sequenceName);
    }

    public void CustomSequenceEventOccurred(string eventName)
    {
        if (CustomSequenceEventListeners != null)
        {
            CustomSequenceEventListeners(eventName);
        }
    }
}
