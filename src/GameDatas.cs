/*
 * Static hub that creates every game-data table once, in the static constructor, when any member
 * is first used, and then applies server settings on top. UpdateNewSetting passes each known key
 * of the settings JSON to the matching table, and each table overrides only what that key carries.
 * GetStartingHealth picks the player's starting health from the current game mode.
 */
using UnityEngine;

using Monsu.JSON;

public static class GameDatas
{
    /// <summary>
    /// Returned by GetStartingHealth for the modes it lists, while the next constant covers every
    /// other mode.
    /// </summary>
    const int PveStartingHealth = 1;
    const int PveOrBossStartingHealth = 5;

    public static GameDataLevel levels { get; private set; }
    public static GameCardDefinition cards { get; private set; }
    public static GameConsumableDefinition consumables { get; private set; }
    public static GameDataConfig configs { get; private set; }
    public static GameDataBoss bosses { get; private set; }
    public static GameDataPurchase purchases { get; private set; }
    public static GameDataTasks tasks { get; private set; }
    public static GameDailyGifts dailyGifts { get; private set; }
    public static SigninGifts signinGifts { get; private set; }
    public static GameDataMatches matches { get; private set; }
    public static GameDataEndlessRankRewards endlessRewards { get; private set; }

    static GameDatas()
    {
        levels = new GameDataLevel();
        // Cards and consumables come straight from assets and need Initialize before
        // UpdateNewSetting calls cards.LoadNewSetting.
        cards = ConfigurationLoader.Load<GameCardDefinition>("cards");
        // Initialize runs on each loaded asset before any settings are applied to it.
        cards.Initialize();
        consumables = ConfigurationLoader.Load <GameConsumableDefinition>("consumables");
        consumables.Initialize();

        configs = new GameDataConfig();
        bosses = new GameDataBoss();
        purchases = new GameDataPurchase();
        tasks = new GameDataTasks();
        dailyGifts = new GameDailyGifts();
        signinGifts = new SigninGifts();
        matches = new GameDataMatches();
        endlessRewards = new GameDataEndlessRankRewards();
        
        // Reading the instance creates the achievement manager before UpdateNewSetting can send it
        // achievement groups.
        AchievementManager m_AM = AchievementManager.Instance;              // 初始化成就
        
        // When no settings JSON is returned, every table keeps its asset values.
        var settings = ConfigSetting.GetSettingsJson();

        if (!UtilityFunctions.IsNull(settings))
        {
            UpdateNewSetting(settings);
        }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the first test means Mission mode whose active
    /// mission is not a KillBossMission. That case, together with Exercise, Tutorial and Match,
    /// returns 1. Every other mode, including a kill-boss mission, returns 5.
    /// </summary>
    public static int GetStartingHealth()
    {
        if (GameController.CurrentGameMode == GameController.GameMode.Mission && (Singleton<GameState>.Instance.MissionStatus.CurrentActiveMission as KillBossMission) == null ||
            GameController.CurrentGameMode == GameController.GameMode.Exercise || GameController.CurrentGameMode == GameController.GameMode.Tutorial ||
            GameController.CurrentGameMode == GameController.GameMode.Match)
        {
            return PveStartingHealth;
        }
        else
        {
            return PveOrBossStartingHealth;
        }
    }

    /// <summary>
    /// levels, purchases and cards receive the whole settings object and check their own keys,
    /// while the other tables receive only their own key's value when it is present.
    /// </summary>
    public static void UpdateNewSetting(JSONObject settingsJson)
    {
        levels.LoadNewSettings(settingsJson);

        if (settingsJson.ContainsKey("config"))
        {
            // Config loading ends by initializing GameState's game tickets again.
            configs.LoadNewSettings(settingsJson.GetObject("config"));
        }

        if (settingsJson.ContainsKey("bossUpCosts"))
        {
            bosses.LoadNewSettings(settingsJson.GetArray("bossUpCosts"));
        }

        purchases.LoadNewJson(settingsJson);
        cards.LoadNewSetting(settingsJson);

        if (settingsJson.ContainsKey("tasks"))
        {
            tasks.LoadNewSettings_main(settingsJson.GetArray("tasks"));
        }

        if (settingsJson.ContainsKey("dailyTasks"))
        {
            tasks.LoadNewSettings_daily(settingsJson.GetArray("dailyTasks"));
        }

        if (settingsJson.ContainsKey("achievementGroups"))
        {
            AchievementManager.Instance.LoadNewSetting(settingsJson.GetArray("achievementGroups"));
        }

        if (settingsJson.ContainsKey("dailyGift"))
        {
            dailyGifts.LoadNewSettings(settingsJson.GetObject("dailyGift"));
        }

        if (settingsJson.ContainsKey("signinGift"))
        {
            signinGifts.LoadNewSettings(settingsJson.GetArray("signinGift"));
        }

        if (settingsJson.ContainsKey("activities"))
        {
            // Activities go to GameState's activity handle rather than to a table held here.
            Singleton<GameState>.Instance.ActivityHandle.LoadDataFromJson(settingsJson.GetArray("activities"));
        }

        if (settingsJson.ContainsKey("matches"))
        {
            matches.LoadNewSettings(settingsJson.GetArray("matches"));
        }

        if (settingsJson.ContainsKey("endlessTimingRankGroups"))
        {
            endlessRewards.LoadJsonArray(settingsJson.GetArray("endlessTimingRankGroups"));
        }

        if (settingsJson.ContainsKey("advertisements"))
        {
            // Advertisement settings go to the AdvertisementManager singleton.
            Singleton<AdvertisementManager>.Instance.advertisements.LoadJsonArray(settingsJson.GetArray("advertisements"));
        }
    }

}
