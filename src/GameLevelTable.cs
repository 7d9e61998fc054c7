/*
 * Declares serializable row and table types for level configuration. GameLevelTable and
 * LevelRegionTable are concrete DataTable subclasses, and LevelBossData stores IDandLV arrays from
 * BattleFlowManager.
 */
using UnityEngine;
using IDandLV = BattleFlowManager.IDandLV;
using System;

[Serializable]
public class LevelData
{
    public LevelType 类型;
    public GameEvent 事件;
    public int[] 目标;
    public int 体力消耗;
    public int 每日次数;
}

[Serializable]
public class GameLevelTable : ObtaRa.DataTable<LevelData>
{ }

[Serializable]
public class LevelRegionTable : ObtaRa.DataTable<LevelRegionData>
{ }

[Serializable]
public class LevelBossData
{
    public string LevelId;
    public string BossId;
    public int 血量;
    public IDandLV[] 技能;
    public IDandLV[] 卡牌;
}
