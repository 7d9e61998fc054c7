using System.Collections.Generic;
using Monsu.JSON;

/// <summary>
/// Holds the advertisement limits and rewards (built from the "advertisements" asset, overridden
/// by server settings) and the player's showings of each ad as the server records them.
/// </summary>
public class AdvertisementManager : Singleton<AdvertisementManager>
{
    public GameDataAdvertisements advertisements;

    /// <summary>
    /// Showings so far per ad, from the player's data.
    /// </summary>
    private Dictionary<AdId, int> shownCounts = new Dictionary<AdId, int>();

    public AdvertisementManager()
    {
        advertisements = new GameDataAdvertisements();
    }

    /// <summary>
    /// Reads the player's ad records, entries of {id, count}; an entry whose id does not parse is
    /// skipped. Ads missing from the array keep no count.
    /// </summary>
    public void loadData(JSONArray jsonArray)
    {
        shownCounts.Clear();
        if (jsonArray == null)
        {
            return;
        }
        for (int i = 0; i < jsonArray.Length; i++)
        {
            var jsonObject = jsonArray[i].Obj;
            bool success;
            AdId id = UtilityFunctions.StringToEnum<AdId>(jsonObject.GetString("id"), out success, AdId.splash, true);
            if (!success)
            {
                continue;
            }
            shownCounts[id] = (int)jsonObject.GetNumber("count");
        }
    }
}
