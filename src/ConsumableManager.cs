using System.Collections.Generic;

/// <summary>
/// The consumables switched on for the next run.
/// </summary>
public class ConsumableManager
{
    private readonly List<ConsumableType> activeConsumables = new List<ConsumableType>();

    public int GetActiveConsumablesAmount()
    {
        return activeConsumables.Count;
    }

    public IEnumerable<ConsumableType> GetAllActiveConsumables()
    {
        return new List<ConsumableType>(activeConsumables);
    }
}
