using UnityEngine;

/// <summary>
/// A shop item bought through the app store; googleIapId "NotShown" keeps it out of the gem shop.
/// </summary>
public class IapPurchaseData : PurchaseData
{
    public string appleIapId;
    public string googleIapId;
    public string nameKey;
    public Sprite icon;

    public IapPurchaseData(string name, string appleIapId, string googleIapId, string nameKey, Sprite icon) : base(name)
    {
        this.appleIapId = appleIapId;
        this.googleIapId = googleIapId;
        this.nameKey = nameKey;
        this.icon = icon;
    }
}
