/*
 * Holds rank rewards for the endless mode, grouped by EndlessRankType and then by an integer rank
 * key. The constructor groups the rows of the "endlessRankRewards" table, and LoadJsonArray
 * replaces all of that with JSON data. GetData returns the live inner dictionary for a type.
 * GetEndlessRankType maps the indexes 0, 1 and 2 to those types.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObtaRa;
using Monsu.JSON;

public class GameDataEndlessRankRewards
{
    /// <summary>
    /// Maps each type to its RankRewards. Types absent from the data have no entry, and GetData
    /// then returns null.
    /// </summary>
    Dictionary<EndlessRankType, RankRewards> Def;
    public GameDataEndlessRankRewards()
    {
        Def = new Dictionary<EndlessRankType, RankRewards>();
        GameEndlessRankRewards source = ConfigurationLoader.Load<GameEndlessRankRewards>("endlessRankRewards");
        foreach (var def in source.rewards)
        {
            EndlessRankType type = def.结算周期;
            if (!Def.ContainsKey(type))
            {
                Def[type] = new RankRewards();
            }
            // Rows with the same type and rank add up in one list.
            Def[type].AddReward(def.最大排名, new ResourceContent(def.奖励类型, def.奖励ID, def.奖励数量));
        }
    }

    public void LoadJsonArray(JSONArray jsonArray)
    {
        // Everything is cleared first, so types missing from the array have no rewards afterwards.
        Def.Clear();
        for (int i = 0; i < jsonArray.Length; i++)
        {
            JSONObject rankRewardObj = jsonArray[i].Obj;
            // An unparsable type string gets EndlessRankType.daily as the fallback value.
            EndlessRankType type = UtilityFunctions.StringToEnum(rankRewardObj.GetString("type"), EndlessRankType.daily);
            if (!Def.ContainsKey(type))
            {
                Def[type] = new RankRewards();
            }
            // LoadRewardsJson clears before loading, so if two entries share a type, only the last
            // one's rewards remain.
            Def[type].LoadRewardsJson(rankRewardObj.GetArray("timingRewards"));
        }
    }

    public class RankRewards
    {
        Dictionary<int, List<ResourceContent>> _rewards;
        public RankRewards()
        {
            _rewards = new Dictionary<int, List<ResourceContent>>();
        }

        public Dictionary<int, List<ResourceContent>> rewards { get { return _rewards; } }

        public void AddReward(int rank, ResourceContent reward)
        {
            if (!_rewards.ContainsKey(rank))
            {
                _rewards[rank] = new List<ResourceContent>();
            }
            _rewards[rank].Add(reward);
        }

        public void LoadRewardsJson(JSONArray jsonArray)
        {
            // Clears existing ranks, so this call replaces the whole set rather than adding to it.
            _rewards.Clear();
            for (int i = 0; i < jsonArray.Length; i++)
            {
                JSONObject rankObj = jsonArray[i].Obj;
                // The rank key comes from "min" and is truncated to int. A repeated value replaces
                // the earlier list.
                int rank = (int)rankObj.GetNumber("min");
                _rewards[rank] = Utility.LoadResourceContents(rankObj.GetArray("rankRewards"));
            }
        }
    }

    public Dictionary<int, List<ResourceContent>> GetData(EndlessRankType type)
    {
        return Def.ContainsKey(type) ? Def[type].rewards : null;
    }

    /// <summary>
    /// Index 0 gives daily, 1 gives weekly and 2 gives monthly. Any other index sets daily and
    /// returns false, so callers must check the result. For example, index 3 returns false with
    /// type daily.
    /// </summary>
    public static bool GetEndlessRankType(int index, out EndlessRankType type)
    {
        switch (index)
        {
            case 0:
                type = EndlessRankType.daily;
                return true;
            case 1:
                type = EndlessRankType.weekly;
                return true;
            case 2:
                type = EndlessRankType.monthly;
                return true;
            default:
                type = EndlessRankType.daily;
                return false;
        }
    }
}

/// <summary>
/// The Unity asset that holds the raw rank reward table which GameDataEndlessRankRewards reads by
/// the name "endlessRankRewards". CreateAssetMenu lets this asset be created from the editor's
/// Create menu.
/// </summary>
[CreateAssetMenu(fileName = "endlessRankRewards", menuName = "Monsu2/EndlessRankRewards", order = 17)]
public class GameEndlessRankRewards : ScriptableObject
{
    [Table(typeof(RankReward))]
    public RankRewardTable rewards;
    [System.Serializable]
    public class RankReward
    {
        public EndlessRankType 结算周期;
        public int 最大排名;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
    }

    /// <summary>
    /// A concrete subclass of DataTable&lt;RankReward&gt; that serves as the field type for
    /// rewards.
    /// </summary>
    [System.Serializable]
    public class RankRewardTable : DataTable<RankReward>
    { }
}
