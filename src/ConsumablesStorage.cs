using System.Collections.Generic;

/// <summary>
/// How many of each consumable the player owns, as the server last reported.
/// </summary>
public class ConsumablesStorage
{
    private Dictionary<ConsumableType, int> ownedConsumables;

    public ConsumablesStorage()
    {
        this.ownedConsumables = new Dictionary<ConsumableType, int>();
    }

    public void ClearOwnedConsumables()
    {
        this.ownedConsumables.Clear();
    }

    public void SetConsumableCount(ConsumableType type, int count)
    {
        this.ownedConsumables[type] = count;
    }

    /// <summary>
    /// 0 for a consumable the player does not own.
    /// </summary>
    public int GetConsumableCount(ConsumableType type)
    {
        int count;
        return this.ownedConsumables.TryGetValue(type, out count) ? count : 0;
    }
}
