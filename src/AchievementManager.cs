/*
 * Keeps the game's achievements and the player's progress on them in one shared instance, created
 * on first use. The constructor builds achievements from the "achievements" configuration and then
 * runs InitializeAchievements. LoadNewSetting can later overwrite goals and rewards from server
 * JSON. Game events reach EventOccurred, which passes them to the base class only while
 * EnableAchievementsUpdate is set. Fetching and claiming both send their server results through
 * LoadAchievementsProgress. That method resets all progress, applies the server values,
 * re-initializes and then notifies AchievementUpdatedListeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Monsu.JSON;

public class AchievementManager : AchievementManagerBase
{
    /// <summary>
    /// Set on the first read of Instance and returned unchanged on every later read.
    /// </summary>
    private static AchievementManager instance = null;
    /// <summary>
    /// Cleared when a run starts and set again when it ends, so it is false for the whole of a run.
    /// </summary>
    protected bool updateAllowed = true;
    public delegate void AchievementCompletedDelegate(Achievement a);
    public event AchievementCompletedDelegate AchievementCompletedListeners;
    public event Action AchievementUpdatedListeners;
    public static AchievementManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AchievementManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// As an auto-property bool it starts false, so no events are forwarded and no state-change
    /// hook runs until a caller sets it.
    /// </summary>
    public bool EnableAchievementsUpdate { get; set; }

    public AchievementManager()
    {
        CreateAchievements();
        InitializeAchievements();
    }

    public override void AchievementCompleted(Achievement q)
    {
        if (AchievementCompletedListeners != null)
        {
            AchievementCompletedListeners(q);
        }
    }

    public void CreateAchievements()
    {
        // Both collections are emptied first, so a repeated call rebuilds from the configuration
        // instead of adding to the earlier set.
        achievements.Clear();
        ingameEventListeners.Clear();
        GameAchievementDefinitions gameAchievementDefinitions = ConfigurationLoader.Load<GameAchievementDefinitions>("achievements");
        foreach (GameAchievementDefinitions.GameAchievementDefinition data in gameAchievementDefinitions.成就列表)
        {
            Achievement a = GetNewAchievement(data.任务类型, data.Target);

            // Task types with no case in GetNewAchievement log a warning and return null, so those
            // configuration rows produce no achievement.
            if (a == null)
            {
                continue;
            }

            a.SetData(data.成就ID, data.成就图标, data.名字Key, data.描述Key, data.成就目标, data.前置成就, data.任务类型, data.Target);
            a.SetRewardData(data.奖励类型, data.奖励id, data.奖励数量);
            AddAchievement(a);
        }
    }


    /// <summary>
    /// Most types map to an AccumulateEventAchievement that counts one GameEvent; for example
    /// boss_kill_count counts BossKilled. The target string is used only by card_effect_count.
    /// </summary>
    public Achievement GetNewAchievement(TaskType Type, string target)
    {
        switch (Type)
        {
            case TaskType.distance_count:
                return new RunDistanceAchievement();
            case TaskType.diamonds_count:
                return new CollectDiamondsAchievement();
            case TaskType.cards_owned:
                return new OwnedCardsAmountAchievement();
            case TaskType.soldier_kill_count:
                return new AccumulateEventAchievement(GameEvent.StompableKilled);
            case TaskType.boss_kill_count:
                return new AccumulateEventAchievement(GameEvent.BossKilled);
            case TaskType.boss_level_max_count:
                return new AccumulateEventAchievement(GameEvent.BossUpgradeMax);
            case TaskType.card_effect_count:
                return new AccumulateCardAchievement(target);
            case TaskType.fever_count:
                return new AccumulateEventAchievement(GameEvent.FeverStartedEvent);
            case TaskType.building_destroy_count:
                return new AccumulateEventAchievement(GameEvent.BuildingKilled);
            case TaskType.daily_task_finish_count:
                return new AccumulateEventAchievement(GameEvent.ClaimDailyTask);
            case TaskType.classic_new_record_count:
                return new AccumulateEventAchievement(GameEvent.ClassicModeNewRecord);
            case TaskType.coins_used:
                return new AccumulateEventAchievement(GameEvent.CoinsBought);
            default:
                Logger.Warning("not contains achievement of Type :" + Type.ToString());
                return null;
        }

    }

    public void LoadNewSetting(JSONArray achievementGroups)
    {
        for (int i = 0; i < achievementGroups.Length; i++)
        {
            JSONArray achievementArray = achievementGroups[i].Obj.GetArray("achievements");
            for (int j = 0; j < achievementArray.Length; j++)
            {
                JSONObject achievementObj = achievementArray[j].Obj;

                
                string id = achievementObj.GetString("id");
                // Ids that are not already registered are ignored, so this method only changes
                // existing achievements and never creates one.
                Achievement a = GetAchievement(id);
                if (a == null)
                {
                    continue;
                }

                
                // The JSON number is cast to int, which truncates it, so a goal of 12.7 becomes
                // 12.
                int goal = (int)achievementObj.GetNumber("goal");
                a.SetCompletedCount(goal);

                if (!achievementObj.ContainsKey("rewards"))
                {
                    continue;
                }

                // Only the first entry of the rewards array is read. A type string that does not
                // parse falls back to the ResourceType.Apple value passed here.
                JSONObject rewardInfo = achievementObj.GetArray("rewards")[0].Obj;
                ResourceType type = UtilityFunctions.StringToEnum<ResourceType>(rewardInfo.GetString("type"), ResourceType.Apple, true);
                // Stays empty when the reward has no "id" key.
                string rewardId = String.Empty;
                if (rewardInfo.ContainsKey("id"))
                    rewardId = rewardInfo.GetString("id");
                int amount = (int)rewardInfo.GetNumber("amount");
                a.SetRewardData(type, rewardId, amount);
                // Reached only when "rewards" is present, so an achievement without rewards gets
                // its new goal but is not passed to AddAchievement again.
                AddAchievement(a);
            }
        }
    }

    protected override void EventOccurred(GameEvent e, object data)
    {
        // The flag is cleared before the event is forwarded, so base handling of RunStarted
        // already sees it false.
        if (e == GameEvent.RunStarted)
        {
            updateAllowed = false;
        }
        if (EnableAchievementsUpdate)
        {
            base.EventOccurred(e, data);
        }

        // RunEnded is forwarded before the flag is restored, and only then does
        // AchievementStateChanged run.
        if (e == GameEvent.RunEnded)
        {
            updateAllowed = true;
            if (EnableAchievementsUpdate)
            {
                AchievementStateChanged();
            }
        }
    }

    public override void AchievementStateChanged()
    {
    }

    // Resets the progress of all achievements
    public void ResetProgress()
    {
        foreach (Achievement a in GetAchievements())
        {
            a.ResetProgressData();
        }
    }

    /// <summary>
    /// Returns true at the first achievement that is completed but not yet claimed, and false when
    /// the list is empty.
    /// </summary>
    public bool canClaimAchievement()
    {
        foreach (Achievement a in GetAchievements())
        {
            if (a.IsAchievementCompleted && !a.IsAchievementClaimed)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The callback runs only when the response passes CheckResponse; on failure it is never
    /// called.
    /// </summary>
    public void GetAchievements(Action<bool> callback)
    {
        GenericRequest request = new GenericRequest("task/getachievement");
        Singleton<GameController>.Instance.ServerHandler.DoRequest(
            request,
            (json) =>
            {
                if (NetworkRequestHandler.CheckResponse(json))
                {
                    LoadAchievementsProgress(json.GetArray("taskList"));
                    callback(true);
                }
            }
        );
    }

    public void LoadAchievementsProgress(JSONArray achArray)
    {
        // A null array returns before the reset, so the current progress is kept.
        if (UtilityFunctions.IsNull(achArray))
        {
            return;
        }

        // Clear the current progress
        ResetProgress();

        // Progress was reset just before, so any achievement missing from the array stays in its
        // reset state.
        foreach (var item in achArray)
        {
            JSONObject achievementObj = item.Obj;
            string id = achievementObj.GetString("taskId");
            // 数据对应
            Achievement a = GetAchievement(id);

            if (a == null)
            {
                // 有些成就被删了，导致json传过来的数据里有部分值无作用
                continue;
            }

            // Truncated to int in the same way as the goal.
            int currentProgress = (int)achievementObj.GetNumber("progress");
            bool isClaimed = achievementObj.GetBoolean("claimed");
            a.SetProgressData(currentProgress, isClaimed);
        }

        // Runs after all progress is applied, so initialization sees the server's values.
        InitializeAchievements();

        if (AchievementUpdatedListeners != null)
        {
            AchievementUpdatedListeners();
        }
    }

    public void ClaimAchievement(string achievementId, Action<string, List<ResourceContent>> callback)
    {
        GenericRequest request = new GenericRequest("task/claimachievement", "achievementId", achievementId);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(
            request,
            (json) =>
            {
                // Any failed check, missing "result" or missing "rewards" falls through to the
                // "other Error" callback with a null list. Progress from "tasks" may still have
                // been reloaded by then.
                if (NetworkRequestHandler.CheckResponseThenLoadGameState(json))
                {
                    if (json.ContainsKey("tasks"))
                    {
                        LoadAchievementsProgress(json.GetArray("tasks"));
                    }

                    if (json.ContainsKey("result"))
                    {
                        string result = json.GetString("result");
                        List<ResourceContent> reward = new List<ResourceContent>();

                        if (json.ContainsKey("rewards"))
                        {
                            reward = Utility.LoadResourceContents(json.GetArray("rewards"));
                            // The analytics event is sent only on this success path, just before
                            // the callback receives the result and reward list.
                            SceneSingleton<MonsuAnalytics>.Instance.TaskEvent("Claim", "Achievement", achievementId, false);
                            callback(result, reward);
                            return;
                        }
                    }
                }
                callback("other Error", null);
            });
    }
}
