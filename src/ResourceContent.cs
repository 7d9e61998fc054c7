using System;

/// <summary>
/// One reward or cost: an amount of a resource type; id names a specific item (a card, a boss)
/// where the type needs one.
/// </summary>
[Serializable]
public class ResourceContent
{
    public ResourceType type;
    public string id;
    public int amount;

    public ResourceContent()
    {
    }

    public ResourceContent(ResourceType type, string id, int amount)
    {
        this.type = type;
        this.id = id;
        this.amount = amount;
    }
}
