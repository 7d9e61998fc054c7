/*
 * Holds the reward lists for ad rewards, keyed by string ID. The constructor groups the rows of
 * the "dailyGifts" configuration table by ID. LoadNewSettings can then replace those lists from a
 * JSON object, and GetADsRewards reads them back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using ObtaRa;


using Monsu.JSON;
public class GameDailyGifts
{
    /// <summary>
    /// Maps each ID to its reward list. It is filled by the constructor, and LoadNewSettings may
    /// overwrite entries.
    /// </summary>
    private Dictionary<string, List<ResourceContent>> adsDict = new Dictionary<string, List<ResourceContent>>();

    public GameDailyGifts()
    {
        GameDailyGiftDefinition def = ObtaRa.ConfigurationLoader.Load<GameDailyGiftDefinition>("dailyGifts");
        foreach (var gift in def.每日奖励_广告)
        {
            // Rows that share an ID go into one list. For example, two rows with ID "x" give "x" a
            // list of two ResourceContent items, in table order.
            if (!adsDict.ContainsKey(gift.ID))
            {
                adsDict[gift.ID] = new List<ResourceContent>();
            }
            ResourceContent rc = new ResourceContent(gift.奖励类型, gift.奖励ID, gift.奖励数量);
            adsDict[gift.ID].Add(rc);
        }
    }

    public void LoadNewSettings(JSONObject jsonObj)
    {
        // Without an "ads" key the table rewards stay unchanged.
        if (jsonObj.ContainsKey("ads"))
        {
            JSONArray adsArray = jsonObj.GetArray("ads");
            for (int i = 0; i < adsArray.Length; i++)
            {
                JSONObject adObj = adsArray[i].Obj;
                string id = adObj.GetString("id");
                JSONArray contentArray = adObj.GetArray("rewards");
                List<ResourceContent> contents = Utility.LoadResourceContents(contentArray);
                // The list for an ID that is already present is replaced whole, not merged. IDs
                // missing from the array keep their table rewards.
                adsDict[id] = contents;
            }
        }
    }

    public List<ResourceContent> GetADsRewards(string id)
    {
        // Returns null for an unknown ID. Otherwise it returns the stored list itself, so a
        // caller's changes affect later reads.
        return adsDict.ContainsKey(id) ? adsDict[id] : null;
    }
}
