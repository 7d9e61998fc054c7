/*
 * Stores sign-in rewards in a dictionary keyed by an integer. The constructor groups the rows of
 * the "signinGifts" table by their day value, LoadNewSettings overwrites entries from a JSON
 * array, and the getters read them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObtaRa;
using Monsu.JSON;

public class SigninGifts
{
    public SigninGifts()
    {
        rewardDict = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ResourceContent>>();
        GameSigninRewardDefination data = ObtaRa.ConfigurationLoader.Load<GameSigninRewardDefination>("signinGifts");
        foreach (var gift in data.签到奖励)
        {
            int day = gift.签到日期;
            // Rows for the same day add up in one list.
            if (!rewardDict.ContainsKey(day))
            {
                rewardDict[day] = new System.Collections.Generic.List<ResourceContent>();
            }
            rewardDict[day].Add(new ResourceContent(gift.奖励类型, gift.奖励ID, gift.奖励数量));
        }
    }

    public void LoadNewSettings(JSONArray newConfigs)
    {
        for (int i = 0; i < newConfigs.Length; i++)
        {
            JSONObject newData = newConfigs[i].Obj;
            List<ResourceContent> rewards = Utility.LoadResourceContents(newData.GetArray("rewards"));
            // The key is the entry's array index, not a value read from the JSON. Entry 0 replaces
            // key 0, entry 1 replaces key 1, and so on, while keys beyond the array's length keep
            // their table rewards.
            rewardDict[i] = rewards;
        }
    }

    private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ResourceContent>> rewardDict;

    /// <summary>
    /// Values come in the dictionary's enumeration order, not sorted by key.
    /// </summary>
    public System.Collections.Generic.IEnumerable<System.Collections.Generic.List<ResourceContent>> GetSigninRewards()
    {
        return rewardDict.Values;
    }

    public System.Collections.Generic.List<ResourceContent> GetSigninReward(int date)
    {
        // Returns null for a key with no rewards.
        return rewardDict.ContainsKey(date) ? rewardDict[date] : null;
    }
}
