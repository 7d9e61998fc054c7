using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Purchases made through the server: the stamina (hearts) purchases of the day, and paying for a
/// revive during a run.
/// </summary>
public class ShoppingHandler
{
    private DateTime lastStaminaBuyTime;

    private int currentStaminaBuys;

    /// <summary>
    /// A missing or unreadable time gives default(DateTime): never bought.
    /// </summary>
    public void SetLastStaminaBuyTime(string time)
    {
        DateTime parsed;
        if (string.IsNullOrEmpty(time) ||
            !DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out parsed))
        {
            parsed = default(DateTime);
        }
        this.lastStaminaBuyTime = parsed;
    }

    public void setCurrentStaminaBuys(int count)
    {
        this.currentStaminaBuys = count;
    }

    /// <summary>
    /// Asks the server to charge a revive of this purchase type and cost. The server's answer is
    /// loaded into the profile (the new balances) before the callback learns whether the revive
    /// was paid.
    /// </summary>
    public void ReviveHandle(PurchaseType purchaseType, int cost, Action<bool> callback)
    {
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("type", new JSONValue(purchaseType.ToString())),
            Pair.Of<string, JSONValue>("cost", new JSONValue(cost))
        };
        GenericRequest request = new GenericRequest("shop/revive", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            callback(NetworkRequestHandler.CheckResponseThenLoadGameState(json));
        });
    }
}
