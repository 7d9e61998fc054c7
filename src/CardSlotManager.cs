using System.Collections.Generic;

/// <summary>
/// Card slots unlocked by friends: for each card, the ids of the friends whose keys unlock it.
/// </summary>
public class CardSlotManager
{
    private Dictionary<string, List<string>> unlocks;

    public CardSlotManager()
    {
        this.unlocks = new Dictionary<string, List<string>>();
    }

    public void ClearAllUnlocks()
    {
        this.unlocks.Clear();
    }

    /// <summary>
    /// Replaces the card's friend list with a copy of the given one.
    /// </summary>
    public void SetUnlocks(string cardId, List<string> friendIds)
    {
        this.unlocks[cardId] = new List<string>(friendIds);
    }
}
