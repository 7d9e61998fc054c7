using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The player's progress through the PVE levels. A stage id "d-s-l" counts difficulty, scene and
/// level from 1; the lookups here take them from 0. Levels are kept per difficulty and scene in a
/// list indexed by level, and a level not yet played reads as 0 stars.
/// </summary>
public class PVEHandler
{
    private Dictionary<int, Dictionary<int, List<PVEHandler.Level>>> stageData;

    /// <summary>
    /// For each chest group the server names by number, whether each of its chests is opened.
    /// </summary>
    public Dictionary<int, bool[]> chestStatus;

    /// <summary>
    /// The level chosen to play: [0] difficulty, [1] scene, [2] level, each from 0.
    /// </summary>
    public int[] SelectLevel;

    public PVEHandler()
    {
        this.stageData = new Dictionary<int, Dictionary<int, List<PVEHandler.Level>>>();
        this.chestStatus = new Dictionary<int, bool[]>();
        this.SelectLevel = new int[3];
    }

    public void ClearDatas()
    {
        this.stageData.Clear();
    }

    /// <summary>
    /// difficulty, level.scene and level.level count from 1, as in the stage id. Levels skipped in
    /// between are filled with unplayed ones so the list stays indexed by level.
    /// </summary>
    public void stageDataDictAdd(PVEHandler.Level level, int difficulty)
    {
        int dif = difficulty - 1;
        int scene = level.scene - 1;
        int index = level.level - 1;
        if (!this.stageData.ContainsKey(dif))
        {
            this.stageData[dif] = new Dictionary<int, List<PVEHandler.Level>>();
        }
        if (!this.stageData[dif].ContainsKey(scene))
        {
            this.stageData[dif][scene] = new List<PVEHandler.Level>();
        }
        List<PVEHandler.Level> levels = this.stageData[dif][scene];
        while (levels.Count <= index)
        {
            levels.Add(new PVEHandler.Level(level.scene, levels.Count + 1, 0, 0, null, null));
        }
        levels[index] = level;
    }

    /// <summary>
    /// The levels of one scene, indexed by level from 0, or null when none of them has been
    /// played.
    /// </summary>
    public List<PVEHandler.Level> GetSceneLevels(int scene, int difficulty)
    {
        Dictionary<int, List<PVEHandler.Level>> scenes;
        List<PVEHandler.Level> levels;
        if (this.stageData.TryGetValue(difficulty, out scenes) && scenes.TryGetValue(scene, out levels))
        {
            return levels;
        }
        return null;
    }

    /// <summary>
    /// How often the level has been run today; runs counted on an earlier day of the server clock
    /// no longer count.
    /// </summary>
    public int GetLevelCurrentDailyTimes(int difficulty, int scene, int level)
    {
        PVEHandler.Level levelData = this.GetLevel(difficulty, scene, level);
        if (levelData == null)
        {
            return 0;
        }
        DateTime runDate;
        if (string.IsNullOrEmpty(levelData.runDate) ||
            !DateTime.TryParse(levelData.runDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out runDate) ||
            runDate.Date != TimeManager.Instance.GetCurrentTime().Date)
        {
            return 0;
        }
        return levelData.dailyTimes;
    }

    /// <summary>
    /// The first-clear reward state of a level as the server reports it (0 while it is not
    /// claimed), or 0 for a level not played.
    /// </summary>
    public int GetFirstRewarded(int difficulty, int scene, int level)
    {
        PVEHandler.Level levelData = this.GetLevel(difficulty, scene, level);
        int state;
        if (levelData == null || !int.TryParse(levelData.firstRewardsStatus, out state))
        {
            return 0;
        }
        return state;
    }

    /// <summary>
    /// Claims the first-clear reward of the level marked "d-s-l" (from 1). The server's answer is
    /// loaded into the profile first; the callback gets the rewards, or false and null.
    /// </summary>
    public void GetFirstReward(Action<bool, List<ResourceContent>> callback, string stageId)
    {
        GenericRequest request = new GenericRequest("stage/firstreward", "stageId", stageId);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            if (NetworkRequestHandler.CheckResponseThenLoadGameState(json))
            {
                callback(true, Utility.LoadResourceContents(json.GetArray("rewards")));
                return;
            }
            callback(false, null);
        });
    }

    private PVEHandler.Level GetLevel(int difficulty, int scene, int level)
    {
        List<PVEHandler.Level> levels = this.GetSceneLevels(scene, difficulty);
        if (levels == null || level < 0 || level >= levels.Count)
        {
            return null;
        }
        return levels[level];
    }

    public class Level
    {
        /// <summary>
        /// Scene and level count from 1, as in the stage id.
        /// </summary>
        public int scene;

        public int level;

        public int stars;

        public int dailyTimes;

        /// <summary>
        /// The server day dailyTimes was counted on.
        /// </summary>
        public string runDate;

        public string firstRewardsStatus;

        public Level(int scene, int level, int stars, int dailyTimes, string runDate, string firstRewardsStatus)
        {
            this.scene = scene;
            this.level = level;
            this.stars = stars;
            this.dailyTimes = dailyTimes;
            this.runDate = runDate;
            this.firstRewardsStatus = firstRewardsStatus;
        }
    }
}
