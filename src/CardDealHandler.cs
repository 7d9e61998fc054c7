using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The card shop's deals: how many coin and gem deals are left today and when each was last
/// bought, as the server reports them; and telling the server a page of cards has been seen.
/// </summary>
public class CardDealHandler
{
    private int restCoinDeals;

    private int restGem1Deals;

    private int restGem2Deals;

    private DateTime lastCoinDealTime;

    private DateTime lastGemDeal1Time;

    private DateTime lastGemDeal2Time;

    public void SetRestCoinDeals(int count)
    {
        this.restCoinDeals = count;
    }

    public void SetRestGem1Deals(int count)
    {
        this.restGem1Deals = count;
    }

    public void SetRestGem2Deals(int count)
    {
        this.restGem2Deals = count;
    }

    public void SetLastCoinDealTime(string time)
    {
        this.lastCoinDealTime = ParseServerTime(time);
    }

    public void SetLastGemDeal1Time(string time)
    {
        this.lastGemDeal1Time = ParseServerTime(time);
    }

    public void SetLastGemDeal2Time(string time)
    {
        this.lastGemDeal2Time = ParseServerTime(time);
    }

    /// <summary>
    /// Tells the server the player has seen the cards of one bag page (0 pets, 1 items, 2 mounts),
    /// so it clears their slot_open flags; the cards it sends back replace the owned ones. The
    /// callback gets the page, and only on success.
    /// </summary>
    public void CardRead(int page, Action<int> callback)
    {
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("page", new JSONValue(page))
        };
        GenericRequest request = new GenericRequest("card/read", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            if (NetworkRequestHandler.CheckResponseThenLoadGameState(json))
            {
                callback(page);
            }
        });
    }

    /// <summary>
    /// A missing or unreadable time gives default(DateTime): never bought.
    /// </summary>
    private static DateTime ParseServerTime(string time)
    {
        DateTime parsed;
        if (!string.IsNullOrEmpty(time) &&
            DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out parsed))
        {
            return parsed;
        }
        return default(DateTime);
    }
}
