/*
 * Counts the run's events as they come from the event hub. The constructor subscribes
 * EventOccurred once, each event adds to a counter, and the getters read the counters. The
 * instance has to exist before a run starts, or that run's events are lost.
 */
using System.Collections.Generic;

/// <summary>
/// Tallies what happened during the current run, for the run's report to the server: card
/// effects per card, power-ups per kind, stomped enemies, diamonds and destroyed buildings. The
/// tallies start again at each RunStarted event.
/// </summary>
public class EventCollectorInGame : Singleton<EventCollectorInGame>
{
    /// <summary>
    /// Keyed by the text of the event data, so effects whose data has the same ToString share one
    /// count.
    /// </summary>
    private readonly Dictionary<string, int> cardActived = new Dictionary<string, int>();
    private readonly Dictionary<GameEvent, int> collectedBuff = new Dictionary<GameEvent, int>();
    private int cardCount;
    private int buffCount;
    private int stompableKilledCount;
    private int diamondsCollectCount;
    private int buildingDestroyedCount;

    public EventCollectorInGame()
    {
        // The subscription is never removed, so the tallies keep listening for the life of the
        // instance.
        Singleton<EventController>.Instance.EventListeners += EventOccurred;
    }

    /// <summary>
    /// Card effects this run, all cards together.
    /// </summary>
    public int GetCardCount()
    {
        return cardCount;
    }

    public IEnumerable<KeyValuePair<string, int>> GetCardActived()
    {
        // A new dictionary, so callers cannot change the tallies and can enumerate it while later
        // events update them.
        return new Dictionary<string, int>(cardActived);
    }

    /// <summary>
    /// Power-ups collected this run, all kinds together.
    /// </summary>
    public int GetBuffCount()
    {
        return buffCount;
    }

    public IEnumerable<KeyValuePair<GameEvent, int>> GetCollectedBuff()
    {
        return new Dictionary<GameEvent, int>(collectedBuff);
    }

    public int GetStompableKilledCount()
    {
        return stompableKilledCount;
    }

    public int GetDiamondsCollectCount()
    {
        return diamondsCollectCount;
    }

    public int GetBuildingDestroyedCount()
    {
        return buildingDestroyedCount;
    }

    private void EventOccurred(GameEvent e, object data)
    {
        switch (e)
        {
            case GameEvent.RunStarted:
                // RunStarted is the only reset, so the counts of one run carry over until the next
                // one starts.
                cardActived.Clear();
                collectedBuff.Clear();
                cardCount = 0;
                buffCount = 0;
                stompableKilledCount = 0;
                diamondsCollectCount = 0;
                buildingDestroyedCount = 0;
                break;
            case GameEvent.CardEffect:
                // A card effect with null data is skipped entirely: neither the per-card count nor
                // cardCount goes up.
                if (data != null)
                {
                    string card = data.ToString();
                    int count;
                    // TryGetValue leaves count at 0 for a card not seen yet. A second effect for
                    // the same card stores 2, and cardCount rises with every effect.
                    cardActived.TryGetValue(card, out count);
                    cardActived[card] = count + 1;
                    cardCount++;
                }
                break;
            case GameEvent.PowerupCollected:
            case GameEvent.SpeedBoostPowerupCollected:
            case GameEvent.MagnetPowerupCollected:
            case GameEvent.InvinciblePowerupCollected:
            case GameEvent.MagicBerryCollected:
                // Each power-up kind keeps its own count, and buffCount is always their sum.
                int buffs;
                collectedBuff.TryGetValue(e, out buffs);
                collectedBuff[e] = buffs + 1;
                buffCount++;
                break;
            case GameEvent.StompableKilled:
                stompableKilledCount++;
                break;
            // The three diamond kinds go into one count. Events not listed here are ignored.
            case GameEvent.CopperDiamondCollected:
            case GameEvent.SilverDiamondCollected:
            case GameEvent.GoldDiamondCollected:
                diamondsCollectCount++;
                break;
            case GameEvent.BuildingKilled:
                buildingDestroyedCount++;
                break;
        }
    }
}
