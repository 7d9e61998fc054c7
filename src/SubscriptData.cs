/// <summary>
/// A subscription: its contents are given for period (the 订阅时长 of the table).
/// </summary>
public class SubscriptData : PurchaseData
{
    public int period;

    public SubscriptData(string name, int period) : base(name)
    {
        this.period = period;
    }
}
