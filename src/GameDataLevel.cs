/*
 * Indexes level, region, boss, star-reward, loot and first-clear reward data from the "levels"
 * asset into dictionaries keyed by strings of the form "difficulty-region-level", all parts
 * 1-based. The constructor assigns asset rows to keys by walking the regions in order.
 * LoadNewSettings then replaces or adds entries from a server JSON object's "scenes" and "stages"
 * arrays. The getters take 0-based indices, add one to each, and return null or 0 when the key is
 * absent. Star-reward keys differ: their third part is a star goal, not a level.
 */
using System;
using System.Collections.Generic;
using Monsu.JSON;
using UnityEngine;

public class GameDataLevel
{
    public GameDataLevel()
    {
        GameLevelDefinition levelDefinitions = ConfigurationLoader.Load<GameLevelDefinition>("levels");

        bossDictionary = new Dictionary<string, LevelBossData>();
        regionDictionary = new Dictionary<int, LevelRegionData>();
        levelDictionary = new Dictionary<string, LevelData>();
        starRewardsDictionary = new Dictionary<string, List<StarReward>>();
        levelLootDictionary = new Dictionary<string, List<LevelLoot>>();
        levelFirstGeneralRewardDictionary = new Dictionary<string, LevelFirstGeneralReward>();

        foreach (var bossData in levelDefinitions.bosses)
        {
            // A later boss row with the same LevelId overwrites an earlier one.
            bossDictionary[bossData.LevelId] = bossData;
        }

        // The normal and hard lists hold every region's levels back to back, and levelOffset is
        // where the current region starts. With regions of 5 and 3 levels, region 2 level 1 reads
        // index 5 and becomes keys "1-2-1" (normal) and "2-2-1" (hard).
        int levelOffset = 0;
        for (int i = 0; i < levelDefinitions.regions.Count; ++i)
        {
            var data = levelDefinitions.regions[i];
            regionDictionary[i + 1] = data;
            for (int j = 0; j < data.关卡数; ++j)
            {
                string key = String.Format(keyFormat, 1, i + 1, j + 1);
                string hardKey = String.Format(keyFormat, 2, i + 1, j + 1);
                // Both lists need at least as many entries as the regions' 关卡数 add up to, since
                // they are indexed directly.
                levelDictionary[key] = levelDefinitions.normal[j + levelOffset];
                levelDictionary[hardKey] = levelDefinitions.hard[j + levelOffset];
            }

            levelOffset += data.关卡数;
        }

        // Several star-reward rows may share a key; they are grouped into one list in table order.
        foreach (var starReward in levelDefinitions.stars)
        {
            string key = starReward.key;
            if (starRewardsDictionary.ContainsKey(key))
            {
                starRewardsDictionary[key].Add(starReward);
            }
            else
            {
                starRewardsDictionary[key] = new List<StarReward>() { starReward };
            }
        }

        foreach (var loot in levelDefinitions.loots)
        {
            string key = loot.key;
            if (levelLootDictionary.ContainsKey(key))
            {
                levelLootDictionary[key].Add(loot);
            }
            else
            {
                levelLootDictionary[key] = new List<LevelLoot>() { loot };
            }
        }

        foreach (var firstReward in levelDefinitions.levelFirstGeneralReward)
        {
            // Only one first-clear reward is kept per level; a later row with the same 关卡ID
            // replaces an earlier one.
            levelFirstGeneralRewardDictionary[firstReward.关卡ID] = firstReward;
        }

    }

 
    const string keyFormat = "{0}-{1}-{2}";
    public Dictionary<string, LevelBossData> bossDictionary { get; private set; }
    public Dictionary<int, LevelRegionData> regionDictionary { get; private set; }
    public Dictionary<string, LevelData> levelDictionary { get; private set; }
    public Dictionary<string, List<StarReward>> starRewardsDictionary { get; private set; }
    public Dictionary<string, List<LevelLoot>> levelLootDictionary { get; private set; }

    //关卡第一次通关的固定奖励
    public Dictionary<string, LevelFirstGeneralReward> levelFirstGeneralRewardDictionary { get; private set; }

    public void LoadNewSettings(JSONObject settingsJson)
    {
        if (settingsJson.ContainsKey("scenes"))
        {
            var sceneArray = settingsJson.GetArray("scenes");
            foreach (var sceneData in sceneArray)
            {
                var sceneJson = sceneData.Obj;
                if (!sceneJson.ContainsKey("id") || !sceneJson.ContainsKey("chests"))
                {
                    continue;
                }

                string id = sceneJson.GetString("id");
                var chestArray = sceneJson.GetArray("chests");
                for (int i = 0; i < chestArray.Length; ++i)
                {
                    var chestJson = chestArray[i].Obj;
                    // The first half of a scene's chests become difficulty 1 and the rest
                    // difficulty 2. With 4 chests, indices 0 and 1 give "1-id-goal" and indices 2
                    // and 3 give "2-id-goal". With 3 chests, index 1 is normal (2 < 3) and index 2
                    // is hard. The scene id fills the region part as given, and the chest goal
                    // fills the star part.
                    string key = String.Format(keyFormat, 2 * i < chestArray.Length ? 1 : 2, id,
                        (int)chestJson.GetNumber("goal"));
                    var reward = new List<StarReward>();
                    
                    foreach (var rewardData in chestJson.GetArray("rewards"))
                    {
                        var rewardJson = rewardData.Obj;
                        bool success;
                        var type = UtilityFunctions.StringToEnum<ResourceType>(rewardJson.GetString("type"), out success, default(ResourceType));
                        // A reward whose type does not parse is dropped, not given a default type.
                        if (!success)
                        {
                            continue;
                        }

                        StarReward rewardParam = new StarReward()
                        {
                            key = key,
                            类型 = type,
                            数量 = (int)rewardJson.GetNumber("amount"),
                        };
                        if (rewardJson.ContainsKey("id"))
                        {
                            rewardParam.id = rewardJson.GetString("id");
                        }
                        reward.Add(rewardParam);
                    }

                    // Replaces any list already under this key instead of merging with it.
                    starRewardsDictionary[key] = reward;
                }
            }
        }

        if (settingsJson.ContainsKey("stages"))
        {
            var sceneSeparators = new string[] { "-" };
            var stageArray = settingsJson.GetArray("stages");
            foreach (var levelJson in stageArray)
            {
                var levelJsonObj = levelJson.Obj;
                string id = levelJsonObj.GetString("id");
                // Stage ids must have exactly three integer parts split by "-", otherwise the
                // stage is skipped. The parsed numbers only validate the id; the id string itself
                // is the key.
                var idArray = id.Split(sceneSeparators, StringSplitOptions.None);
                int regionIndex = 0;
                int levelIndex = 0;
                int diff = 0;
                if (idArray.Length != 3 || !int.TryParse(idArray[0], out diff) ||
                    !int.TryParse(idArray[1], out regionIndex) || !int.TryParse(idArray[2], out levelIndex))
                {
                    continue;
                }

                int costHeart = (int)levelJsonObj.GetNumber("hearts");
                var goalJson = levelJsonObj.GetObject("goal");
                var goalAmount = goalJson.GetArray("amount");
                bool parseLevelSuccess;
                LevelType levelType = UtilityFunctions.StringToEnum<LevelType>(
                            goalJson.GetString("type"), out parseLevelSuccess, LevelType.Distance);
                if (!parseLevelSuccess) continue;
                // Goal always has three slots. The JSON array may hold at most three numbers, and
                // any slots it does not fill stay 0.
                int[] goalAmountInt = new int[3];
                for (int j = 0; j < goalAmount.Length; ++j)
                {
                    goalAmountInt[j] = (int)goalAmount[j].Number;
                }
                
                // A new LevelData replaces the stored one, so fields not set here keep their
                // defaults rather than the asset's values.
                LevelData levelData = new LevelData()
                {
                    类型 = levelType,
                    目标 = new int[] { goalAmountInt[0], goalAmountInt[1], goalAmountInt[2] },
                    体力消耗 = costHeart,
                };
                if (goalJson.ContainsKey("event"))
                {
                    var eventStr = goalJson.GetString("event");
                    if (!string.IsNullOrEmpty(eventStr))
                    {
                        bool parseSuccess;
                        GameEvent gameEvent = UtilityFunctions.StringToEnum(eventStr, out parseSuccess, GameEvent.Dummy);
                        if (parseSuccess) levelData.事件 = gameEvent;
                    }
                }
                // Only updates a boss entry that already exists. A boss stage with no boss row
                // gets no new entry.
                if (levelType==LevelType.Boss&&bossDictionary.ContainsKey(id))
                {
                    bossDictionary[id].BossId = levelJsonObj.GetString("boss");
                }


                if (levelJsonObj.ContainsKey("DailyTimesLimit"))
                {
                    int limit = (int)levelJsonObj.GetNumber("DailyTimesLimit");
                    levelData.每日次数 = limit;
                }

                levelDictionary[id] = levelData;
                var lootList = new List<LevelLoot>();
                foreach (var lootData in levelJsonObj.GetArray("rewards"))
                {
                    var jsonObj = lootData.Obj;
                    bool success;
                    var type = UtilityFunctions.StringToEnum<ResourceType>(jsonObj.GetString("type"),
                        out success, default(ResourceType));
                    if (!success) continue;

                    string resourceId = string.Empty;

                    if (jsonObj.ContainsKey("id"))
                    {
                        resourceId = jsonObj.GetString("id");
                    }

                    // Loot stores only type and optional id; no amount is read here.
                    LevelLoot param = new LevelLoot()
                    {
                        key = id,
                        类型 = type,
                        id = resourceId,
                    };
                    lootList.Add(param);
                }

                //关卡第一次通关的奖励

                if (levelJsonObj.ContainsKey("firstRewards"))
                {
                    // Every entry writes the same key, so only the last first reward in the array
                    // is kept. Unlike loot, an unparsable type falls back to the default
                    // ResourceType instead of being skipped.
                    foreach (var firstRandomReward in levelJsonObj.GetArray("firstRewards"))
                    {
                        LevelFirstGeneralReward firstGeneralReward = new LevelFirstGeneralReward();
                        firstGeneralReward.关卡ID = id;
                        firstGeneralReward.类型 = UtilityFunctions.StringToEnum<ResourceType>(firstRandomReward.Obj.GetString("type"),
                           default(ResourceType));
                        if (firstRandomReward.Obj.ContainsKey("id"))
                        {
                            firstGeneralReward.奖励ID = firstRandomReward.Obj.GetString("id");
                        }

                        levelFirstGeneralRewardDictionary[id] = firstGeneralReward;
                    }
                }


                // The loot list replaces the stored one even when it is empty.
                levelLootDictionary[id] = lootList;
            }

        }
    }

 

    public LevelRegionData GetRegionData(int regionIndex)
    {
        // regionIndex is 0-based while region keys are 1-based, so index 0 looks up region 1.
        return regionDictionary.ContainsKey(regionIndex + 1) ? regionDictionary[regionIndex + 1] : default(LevelRegionData);
    }

    public int GetRegionLevelCount(int regionIndex)
    {
        return regionDictionary.ContainsKey(regionIndex + 1) ? regionDictionary[regionIndex + 1].关卡数 : 0;
    }

    /// <summary>
    /// Turns 0-based inputs into a 1-based key: difficulty 0, region 1, sub 2 gives "1-2-3".
    /// </summary>
    public LevelBossData GetBossData(int difficulty, int regionIndex, int subIndex)
    {
        string key = string.Format(keyFormat, difficulty + 1, regionIndex + 1, subIndex + 1);
        return this.bossDictionary.ContainsKey(key) ? this.bossDictionary[key] : null;
    }

    /// <summary>
    /// Parameters come in region, sub, difficulty order, but the key still puts difficulty first.
    /// </summary>
    public LevelData GetLevelData(int region, int sub, int difficulty)
    {
        string key = String.Format(keyFormat, difficulty + 1, region + 1, sub + 1);
        return levelDictionary.ContainsKey(key) ? levelDictionary[key] : null;
    }

    public List<StarReward> GetStarReward(int difficulty, int regionIndex, int starCount)
    {
        // starCount is used as given, not incremented, because the key's third part is the chest's
        // star goal.
        string key = string.Format(keyFormat, difficulty + 1, regionIndex + 1, starCount);
        return this.starRewardsDictionary.ContainsKey(key) ? this.starRewardsDictionary[key] : null;
    }

    public LevelFirstGeneralReward GetLevelFirstReward(int region, int sub, int difficulty)
    {
        string key = String.Format(keyFormat, difficulty + 1, region + 1, sub + 1);
        return levelFirstGeneralRewardDictionary.ContainsKey(key) ? levelFirstGeneralRewardDictionary[key] : null;
    }

    public List<LevelLoot> GetLevelLoot(int difficulty, int regionIndex, int subIndex)
    {
        string key = String.Format(keyFormat, difficulty + 1, regionIndex + 1, subIndex + 1);
        return levelLootDictionary.ContainsKey(key) ? levelLootDictionary[key] : null;
    }

}
