/// <summary>
/// A shop item bought with an in-game currency.
/// </summary>
public class NonIapPurchaseData : PurchaseData
{
    public int cost;
    public Wallet.Currency currency;

    public NonIapPurchaseData(string name, int cost, Wallet.Currency currency) : base(name)
    {
        this.cost = cost;
        this.currency = currency;
    }
}
