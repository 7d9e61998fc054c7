using System.Collections.Generic;

/// <summary>
/// A shop item: its name and what buying it gives.
/// </summary>
public class PurchaseData
{
    public string name;
    public List<ResourceContent> contents;

    public PurchaseData(string name)
    {
        this.name = name;
        contents = new List<ResourceContent>();
    }
}
