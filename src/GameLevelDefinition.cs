using System;
using ObtaRa;
using UnityEngine;

/// <summary>
/// The PVE level tables. normal and hard hold the levels of all regions back to back, in region
/// order, as many as the regions' 关卡数 add up to.
/// </summary>
[CreateAssetMenu(fileName = "levels", menuName = "Monsu2/levels", order = 1)]
public class GameLevelDefinition : ScriptableObject
{
    [Table(typeof(LevelRegionData))]
    public LevelRegionTable regions;

    [Table(typeof(LevelData))]
    public GameLevelTable normal;

    [Table(typeof(LevelData))]
    public GameLevelTable hard;

    [Table(typeof(LevelBossData))]
    public LevelBossTable bosses;

    [Table(typeof(StarReward))]
    public StarRewardTable stars;

    [Table(typeof(LevelLoot))]
    public LevelLootTable loots;

    [Table(typeof(LevelFirstGeneralReward))]
    public LevelFirstGeneralRewardTable levelFirstGeneralReward;

    [Serializable]
    public class LevelBossTable : DataTable<LevelBossData>
    {
    }

    [Serializable]
    public class StarRewardTable : DataTable<StarReward>
    {
    }

    [Serializable]
    public class LevelLootTable : DataTable<LevelLoot>
    {
    }

    [Serializable]
    public class LevelFirstGeneralRewardTable : DataTable<LevelFirstGeneralReward>
    {
    }
}
