using System;
using System.Collections.Generic;

/// <summary>
/// 卡片升级: upgrades and loadouts that the server records. Each answer is loaded into the
/// profile before the caller's callback runs.
/// </summary>
public class CardUpLvHandle
{
    /// <summary>
    /// Upgrades a boss, paying the coins and gems the wallet worked out. The callback gets the
    /// boss's level after the server's answer: the new level on success, the unchanged one on
    /// failure (0 for a boss not owned).
    /// </summary>
    public void UpBossLevel(Action<bool, string, int> callback, string bossId, int coinCost, int gemCost)
    {
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("bossId", new JSONValue(bossId)),
            Pair.Of<string, JSONValue>("coins", new JSONValue(coinCost)),
            Pair.Of<string, JSONValue>("gems", new JSONValue(gemCost))
        };
        GenericRequest request = new GenericRequest("boss/upgrade", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            bool success = NetworkRequestHandler.CheckResponseThenLoadGameState(json);
            BossManage.Boss boss = Singleton<GameState>.Instance.bossManage.GetBossFromId(bossId);
            callback(success, bossId, boss == null ? 0 : boss.bossLv);
        });
    }

    /// <summary>
    /// Saves the run cards and the boss (PvP) cards together; empty entries of the arrays are left
    /// out.
    /// </summary>
    public void EquipCard(Action<bool> callback, string[] cardIds, string[] bossCardIds)
    {
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("cards", new JSONValue(ToJsonArray(cardIds))),
            Pair.Of<string, JSONValue>("pvpCards", new JSONValue(ToJsonArray(bossCardIds)))
        };
        GenericRequest request = new GenericRequest("card/equip", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            callback(NetworkRequestHandler.CheckResponseThenLoadGameState(json));
        });
    }

    private static JSONArray ToJsonArray(string[] ids)
    {
        JSONArray array = new JSONArray();
        foreach (string id in ids)
        {
            if (!string.IsNullOrEmpty(id))
            {
                array.Add(new JSONValue(id));
            }
        }
        return array;
    }
}
