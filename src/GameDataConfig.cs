/*
 * Holds game-wide tuning values read from the "game_configs" asset at construction and lets a
 * server JSON object override them. Most values are read-only properties. The character level and
 * grade tables stay private and are reached through lookups that take 1-based levels or grades.
 * LoadNewSettings replaces only values whose key is present, except the two gem deal counts, which
 * reset to 0 when their key is absent. It ends by asking GameState to initialize game tickets
 * again. The level-up and grade-up checks build on GetCharacterLevelCap, which returns 0 for an
 * out-of-range grade.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Monsu.JSON;

public class GameDataConfig
{
    List<int> charLevelUpCosts;
    List<GameConfiguration.CharacterGradeUpInfo> charGradeUpInfos;

    public float heartRegenerationTimeInSeconds { get; private set; }

    public int maxHeartsGenerated { get; private set; }

    public int CoinDealsPerDay { get; private set; }

    public int Gem1DealsPerDay { get; private set; }

    public int Gem2DealsPerDay { get; private set; }


    /// <summary>
    /// 成绩*倍率="转换成分数"(暂定)
    /// 成绩的单位:分数
    /// </summary>
    public float diamondScoreMultiplier { get; private set; }
    public float distanceScoreMultiplier { get; private set; }

    /// <summary>
    /// 分数/比例="转换成金币"(暂定)
    /// </summary>
    public float coinDivision { get; private set; }

    /// <summary>
    /// 每个宝石可兑换的金币数(暂定)
    /// </summary>
    public float coinsPerGem { get; private set; }

    public int DailyTaskRefreshGems { get; private set; }

    public int MaxDailyTaskRefreshCount { get; private set; }

    public int FreeRefreshPVPCount { get; private set; }

    //每次进行PVP战斗消耗的体力
    public int HeartCost_PVP { get; private set; }

    public int[] GemRefreshPVPCount { get; private set; }

    public int[] RefreshPVPCost { get; private set; }

    public int RenameFreeTimes { get; private set; }

    public int RenameGems { get; private set; }

    public List<string> InitialCards { get; private set; }

    public GameDataConfig()
    {
        var configDef = ConfigurationLoader.Load<GameConfiguration>("game_configs");

        CoinDealsPerDay = configDef.maxCardDealByCointTimes;
        // Gem deals start at 0; only a server setting can raise them.
        Gem1DealsPerDay = 0;
        Gem2DealsPerDay = 0;

        heartRegenerationTimeInSeconds = configDef.StaminaRegenerationTime;

        maxHeartsGenerated = configDef.MaxRegeneratedStamina;

        diamondScoreMultiplier = configDef.DiamondScoreMultiplier;

        distanceScoreMultiplier = configDef.DistanceScoreMultiplier;

        coinDivision = configDef.coinDivision;

        coinsPerGem = configDef.CoinsPerGem;

        charLevelUpCosts = configDef.charLevelUpCosts;

        charGradeUpInfos = configDef.charGradeUpInfos;

        FreeRefreshPVPCount = configDef.freeRefreshCount;
        GemRefreshPVPCount = configDef.gemRefreshCount;

        HeartCost_PVP = configDef.heartCost_PVP;
        RefreshPVPCost = configDef.refreshPVPCost;

        DailyTaskRefreshGems = configDef.dailyTaskRefreshGems;
        MaxDailyTaskRefreshCount = configDef.maxDailyTaskRefreshCount;

        RenameFreeTimes = configDef.freeRenameTimes;
        RenameGems = configDef.renameGems;

        // A new list is built from the asset's entries, so later changes to InitialCards do not
        // touch the asset's collection.
        InitialCards = new List<string>(configDef.initialCards);
    }

    /// <summary>
    /// currentLv is 1-based: level 1 reads charLevelUpCosts[0]. A level of 0, a negative level or
    /// one past the table costs 0.
    /// </summary>
    public int GetCharacterLevelUpCost(int currentLv)
    {
        if (currentLv > 0 && currentLv <= charLevelUpCosts.Count)
        {
            return charLevelUpCosts[currentLv - 1];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Grade is 1-based: grade 1 reads charGradeUpInfos[0]. A grade outside the table gives null,
    /// not a cost.
    /// </summary>
    public ResourceContent GetCharacterGradeUpCost(int currentGrade)
    {
        if (currentGrade > 0 && currentGrade <= charGradeUpInfos.Count)
        {
            return charGradeUpInfos[currentGrade - 1].cost;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns 0 for a grade outside the table, and the two checks below treat 0 as "not allowed".
    /// </summary>
    public int GetCharacterLevelCap(int currentGrade)
    {
        if (currentGrade > 0 && currentGrade <= charGradeUpInfos.Count)
        {
            return charGradeUpInfos[currentGrade - 1].levelCap;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The lowest level of a grade is 1 for grade 1 and otherwise the cap of the previous grade:
    /// with caps [10, 20], grade 2 starts at 10. Grades outside the table give 0.
    /// </summary>
    public int GetCharacterLevelBase(int currentGrade)
    {
        if (currentGrade == 1)
        {
            return 1;
        }
        else if (currentGrade > 1 && currentGrade <= charGradeUpInfos.Count)
        {
            return charGradeUpInfos[currentGrade - 2].levelCap;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Levelling is allowed only below the current grade's cap: with cap 10, level 9 returns true
    /// and level 10 returns false.
    /// </summary>
    public bool IsAbleToLevelUp(int currentLv, int currentGrade)
    {
        int levelCap = GetCharacterLevelCap(currentGrade);
        if (levelCap > 0)
        {
            return currentLv < levelCap;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Needs a grade below maxGrade and a level exactly at the cap, so a level above the cap also
    /// returns false.
    /// </summary>
    public bool IsAbleToGradeUp(int currentLv, int currentGrade, int maxGrade)
    {
        if (currentGrade < maxGrade)
        {
            int levelCap = GetCharacterLevelCap(currentGrade);
            if (levelCap > 0)
            {
                return currentLv == levelCap;
            }
        }

        return false;
    }

    /// <summary>
    /// Null JSON leaves every value unchanged and skips the ticket refresh at the end.
    /// </summary>
    public void LoadNewSettings(Monsu.JSON.JSONObject configJson)
    {
        if(UtilityFunctions.IsNull(configJson))
        {
            return;
        } 
       
        if (configJson.ContainsKey("coinDealsPerDay"))
        {
            CoinDealsPerDay = (int)configJson.GetNumber("coinDealsPerDay");
        }

        // Unlike most keys here, a missing gem deal key resets the count to 0 rather than keeping
        // the previous value.
        if (configJson.ContainsKey("gem1DealsPerDay"))
        {
            Gem1DealsPerDay = (int)configJson.GetNumber("gem1DealsPerDay");
        }
        else
        {
            Gem1DealsPerDay = 0;
        }

        if (configJson.ContainsKey("gem2DealsPerDay"))
        {
            Gem2DealsPerDay = (int)configJson.GetNumber("gem2DealsPerDay");
        }
        else
        {
            Gem2DealsPerDay = 0;
        }

        if (configJson.ContainsKey("heartRegenerationTimeInSeconds"))
        {
            heartRegenerationTimeInSeconds = (float)configJson.GetNumber("heartRegenerationTimeInSeconds");
        }

        if (configJson.ContainsKey("maxHeartsGenerated"))
        {
            maxHeartsGenerated = (int)configJson.GetNumber("maxHeartsGenerated");
        }


        // The JSON key "diamondsPerCoin" is what sets coinDivision.
        if (configJson.ContainsKey("diamondsPerCoin"))
        {
            coinDivision = (float)configJson.GetNumber("diamondsPerCoin");
        }


        if (configJson.ContainsKey("coinsPerGem"))
        {
            coinsPerGem = (float)configJson.GetNumber("coinsPerGem");
        }

        if (configJson.ContainsKey("diamondScoreMultiplier"))
        {
            diamondScoreMultiplier = (float)configJson.GetNumber("diamondScoreMultiplier");
        }

        if (configJson.ContainsKey("distanceScoreMultiplier"))
        {
            distanceScoreMultiplier = (float)configJson.GetNumber("distanceScoreMultiplier");
        }

        if (configJson.ContainsKey("dailyTaskRefreshGems"))
        {
            DailyTaskRefreshGems = (int)configJson.GetNumber("dailyTaskRefreshGems");
        }

        // The JSON key "dailyTaskRefreshCount" sets the maximum refresh count.
        if (configJson.ContainsKey("dailyTaskRefreshCount"))
        {
            MaxDailyTaskRefreshCount = (int)configJson.GetNumber("dailyTaskRefreshCount");
        }

        if (configJson.ContainsKey("renameFreeTimes"))
        {
            RenameFreeTimes = (int)configJson.GetNumber("renameFreeTimes");
        }

        if (configJson.ContainsKey("renameGems"))
        {
            RenameGems = (int)configJson.GetNumber("renameGems");
        }

        if (configJson.ContainsKey("heartsPerPvpGame"))
        {
            HeartCost_PVP = (int)configJson.GetNumber("heartsPerPvpGame");
        }

        if (configJson.ContainsKey("initialCards"))
        {
            var initCards = configJson.GetArray("initialCards");
            // A null or empty array keeps the current InitialCards, so this key cannot clear the
            // starting cards.
            if (initCards != null && initCards.Count() > 0)
            {
                InitialCards = new List<string>();

                foreach (var initCard in initCards)
                {
                    InitialCards.Add(initCard.Str);
                }
            }
        }

        if (configJson.ContainsKey("pvpFreeRefreshCount"))
        {
            FreeRefreshPVPCount = (int)configJson.GetNumber("pvpFreeRefreshCount");
        }

        if (configJson.ContainsKey("pvpRefreshCounts"))
        {
            // The array replaces the previous one whole and takes the JSON's length, so a shorter
            // JSON array drops trailing entries.
            var jsonArray = configJson.GetArray("pvpRefreshCounts");
            GemRefreshPVPCount = new int[jsonArray.Length];
            for (int i = 0; i < jsonArray.Length; ++i)
            {
                GemRefreshPVPCount[i] = (int)jsonArray[i].Number;
            }
        }

        if (configJson.ContainsKey("pvpGemCosts"))
        {
            var jsonArray = configJson.GetArray("pvpGemCosts");
            RefreshPVPCost = new int[jsonArray.Length];
            for (int i = 0; i < jsonArray.Length; ++i)
            {
                RefreshPVPCost[i] = (int)jsonArray[i].Number;
            }
        }

        // Called last, after every override above has been applied.
        Refresh();
    }

    /// <summary>
    /// Asks the GameState singleton to initialize game tickets again.
    /// </summary>
    private void Refresh()
    {
        Singleton<GameState>.Instance.InitializeGameTickets();
    }
}
