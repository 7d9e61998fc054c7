/*
 * Holds a reward as a resource type, an amount and a list of identifier strings, built either from
 * a JSON object or directly from values, and written back out by ToJson. Parsing gathers
 * identifiers from three array keys and one single-id key into one list, skipping empty ones.
 * ToJson writes them all under rewardIds, so a round trip moves cards or customization items
 * there.
 */
using System.Collections.Generic;
using Weldarix.JSON;

public class Reward
{
    const string RewardTypeKey = "rewardType";
    const string RewardAmountKey = "rewardAmount";
    const string RewardCardsKey = "cards";
    const string RewardItemsKey = "customizationItems";
    const string RewardIdsKey = "rewardIds";
    const string SingleRewardIdKey = "rewardId";

    public Reward(JSONObject data)
    {
        Type = StringToRewardType(data.GetString(RewardTypeKey));
        // A missing amount reads as 0, and the cast truncates fractions, so 2.7 becomes 2.
        Amount = data.ContainsKey(RewardAmountKey) ? (int) data.GetNumber(RewardAmountKey) : 0;
        Identifiers = new List<string>();
        AddToIdentifiers(RewardCardsKey, data);
        AddToIdentifiers(RewardItemsKey, data);
        AddToIdentifiers(RewardIdsKey, data);

        if (data.ContainsKey(SingleRewardIdKey))
        {
            var returnedValue = data.GetString(SingleRewardIdKey);
            if (!string.IsNullOrEmpty(returnedValue))
                Identifiers.Add(data.GetString(SingleRewardIdKey));
        }
    }

    public Reward(ResourceType type, int amount, List<string> ids)
    {
        Type = type;
        Amount = amount;
        // The list reference is stored as given and may be null; ToJson checks for null before
        // using it.
        Identifiers = ids;
    }

    public ResourceType Type { get; private set; }

    public List<string> Identifiers { get; private set; }

    public int Amount { get; private set; }

    void AddToIdentifiers(string arrayKey, JSONObject data)
    {
        if (!data.ContainsKey(arrayKey))
            return;

        // A null here is treated as a non-array value: it is logged and the key adds nothing.
        JSONArray jsonArray = data.GetArray(arrayKey);

        if (jsonArray == null)
        {
            Logger.Error(arrayKey + " not an array, error occurred in parsing JSON into a Reward", false);
            return;
        }

        foreach (JSONValue jsonValue in jsonArray)
        {
            var id = jsonValue.Str;
            if (!string.IsNullOrEmpty(id))
                Identifiers.Add(jsonValue.Str);
        }
    }

    ResourceType StringToRewardType(string s)
    {
        return UtilityFunctions.StringToEnum(s, ResourceType.Player, true);
    }

    string RewardTypeToString(ResourceType rewardType)
    {
        return rewardType.ToString();
    }

    public JSONObject ToJson()
    {
        JSONObject output = new JSONObject
        {
            { RewardTypeKey, RewardTypeToString(Type) }
        };

        if (Identifiers != null && Identifiers.Count > 0)
        {
            JSONArray jArray = new JSONArray();
            foreach (string id in Identifiers)
            {
                jArray.Add(id);
            }
            output.Add(RewardIdsKey, jArray);
        }
        // Zero and negative amounts are left out, and the JSON constructor reads an absent amount
        // back as 0.
        if (Amount > 0)
            output.Add(RewardAmountKey, Amount);

        return output;
    }
}
