using System;
using ObtaRa;
using UnityEngine;

/// <summary>
/// Tournament tables: one row per match type with its ticket and championship reward, and the
/// rewards per rank (several rows may share a type and rank).
/// </summary>
[CreateAssetMenu(fileName = "matches", menuName = "Monsu2/matches", order = 16)]
public class GameMatchDefination : ScriptableObject
{
    [Table(typeof(GameMatchDef))]
    public GameMatchDefTable 比赛定义;

    [Table(typeof(GameMatchRankReward))]
    public GameMatchRankRewardTable 排名奖励;

    [Serializable]
    public class GameMatchDef
    {
        public MatchType 类型;
        public Wallet.Currency 门票类型;
        public int 门票价格;
        public int 奖杯数量;
    }

    [Serializable]
    public class GameMatchDefTable : DataTable<GameMatchDef>
    {
    }

    [Serializable]
    public class GameMatchRankReward
    {
        public MatchType 类型;
        public int 排名;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
    }

    [Serializable]
    public class GameMatchRankRewardTable : DataTable<GameMatchRankReward>
    {
    }
}
