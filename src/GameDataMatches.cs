/*
 * Keeps data for each match type: ticket currency and price, a championship reward count, and
 * reward lists by rank. The constructor builds one MatchDatas for each row of the "matches" table,
 * then attaches the rank reward rows to those entries. LoadNewSettings throws all of this away and
 * rebuilds from a JSON array. It keeps only the entries that MatchDatas.JsonTryParse accepts in
 * full. The getters expose the live dictionary, its keys or its values.
 */
using UnityEngine;
using System.Collections.Generic;
using ObtaRa;
using Monsu.JSON;

public class GameDataMatches
{
    Dictionary<MatchType, MatchDatas> dict;

    public GameDataMatches()
    {
        dict = new Dictionary<MatchType, MatchDatas>();
        GameMatchDefination def = ConfigurationLoader.Load<GameMatchDefination>("matches");
        foreach (var match in def.比赛定义)
        {
            // A later row with the same type replaces the earlier MatchDatas.
            dict[match.类型] = new MatchDatas(match);
        }
        // This loop runs after every match entry exists, so a reward row may name any listed type
        // whatever its position in the table. Rows for types with no match entry are skipped.
        foreach (var rankReward in def.排名奖励)
        {
            if (!dict.ContainsKey(rankReward.类型))
                continue;
            dict[rankReward.类型].LoadRankRewards(rankReward);
        }
    }

    internal void LoadNewSettings(JSONArray jsonArray)
    {
        // The dictionary is replaced before parsing starts. Types that are missing from the array,
        // or whose entry fails to parse, are therefore gone afterwards rather than falling back to
        // table values.
        dict = new Dictionary<MatchType, MatchDatas>();
        for (int i = 0; i < jsonArray.Length; i++)
        {
            JSONObject matchObj = jsonArray[i].Obj;
            if (!matchObj.ContainsKey("type"))
                continue;
            // MatchType.COIN is passed as the fallback value for a type string that does not
            // parse. A later entry with the same type replaces an earlier one.
            MatchType type = UtilityFunctions.StringToEnum(matchObj.GetString("type"), MatchType.COIN);
            MatchDatas matchData;
            if (MatchDatas.JsonTryParse(type, matchObj, out matchData))
            {
                dict[type] = matchData;
            }
        }
    }

    /// <summary>
    /// Returns the live dictionary. LoadNewSettings swaps in a new instance, so a reference taken
    /// before that call still points at the old data.
    /// </summary>
    public Dictionary<MatchType, MatchDatas> GetAllData()
    {
        return dict;
    }

    public IEnumerable<MatchType> GetAllMatches()
    {
        return dict.Keys;
    }

    public IEnumerable<MatchDatas> GetAllMatchDef()
    {
        return dict.Values;
    }

    public MatchDatas GetMatchData(MatchType type)
    {
        return dict.ContainsKey(type) ? dict[type] : null;
    }

    public class MatchDatas
    {
        /// <summary>
        /// Used by JsonTryParse. It only creates the empty rank table, and JsonTryParse fills the
        /// rest.
        /// </summary>
        public MatchDatas()
        {
            rankRewards = new Dictionary<int, List<ResourceContent>>();
        }

        public MatchDatas(GameMatchDefination.GameMatchDef matchDef)
        {
            type = matchDef.类型;
            ticketType = matchDef.门票类型;
            ticketPrice = matchDef.门票价格;
            championshipReward = matchDef.奖杯数量;
            rankRewards = new Dictionary<int, List<ResourceContent>>();
        }

        /// <summary>
        /// Several rows with the same rank add up in one list. For example, two rows for rank 1
        /// give rank 1 two rewards.
        /// </summary>
        public void LoadRankRewards(GameMatchDefination.GameMatchRankReward reward)
        {
            int rank = reward.排名;
            if (!rankRewards.ContainsKey(rank))
            {
                rankRewards[rank] = new List<ResourceContent>();
            }
            rankRewards[rank].Add(new ResourceContent(reward.奖励类型, reward.奖励ID, reward.奖励数量));
        }

        public static bool JsonTryParse(MatchType _type, JSONObject jsonData, out MatchDatas data)
        {
            // data is assigned before any check because an out parameter must be set on every
            // return. When the method returns false, data may be partly filled, and
            // LoadNewSettings then does not store it.
            data = new MatchDatas();
            data.type = _type;
            if (!jsonData.ContainsKey("ticket") || !jsonData.ContainsKey("championshipReward") || !jsonData.ContainsKey("rankRewards"))
            {
                return false;
            }
            JSONObject ticketObj = jsonData.GetObject("ticket");
            if(!ticketObj.ContainsKey("currency") || !ticketObj.ContainsKey("price"))
            {
                return false;
            }
            // An unparsable currency string falls back to the default Wallet.Currency value.
            data.ticketType = UtilityFunctions.StringToEnum<Wallet.Currency>(ticketObj.GetString("currency"), default(Wallet.Currency));
            // The cast drops any fraction, so a price of 2.7 becomes 2.
            data.ticketPrice = (int)ticketObj.GetNumber("price");
            data.championshipReward = (int)jsonData.GetNumber("championshipReward");
            JSONArray rankRewardsArray = jsonData.GetArray("rankRewards");
            for(int i = 0; i < rankRewardsArray.Length; i++)
            {
                JSONObject rankRewardObj = rankRewardsArray[i].Obj;
                // A single malformed rank entry makes the whole match fail, even when earlier
                // ranks were already stored in data.
                if(!rankRewardObj.ContainsKey("rank") || !rankRewardObj.ContainsKey("contents"))
                {
                    return false;
                }
                int rank = (int)rankRewardObj.GetNumber("rank");
                List<ResourceContent> rewards = Utility.LoadResourceContents(rankRewardObj.GetArray("contents"));
                // A repeated rank in the array replaces the earlier list; it is not appended to.
                data.rankRewards[rank] = rewards;
            }
            return true;
        }

        /// <summary>
        /// These fields are read directly by callers. rankRewards maps a rank number to its reward
        /// list.
        /// </summary>
        public MatchType type;
        public Wallet.Currency ticketType;
        public int ticketPrice;
        public int championshipReward;
        public Dictionary<int, List<ResourceContent>> rankRewards;
    }
}
