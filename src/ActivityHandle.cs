using System;
using System.Collections.Generic;

/// <summary>
/// 活动: the operations events. Each activity type has its description keys and a list of goals
/// (ActivityContent), each with a target, the player's progress and rewards to claim. The goals
/// start from the "activities" asset; the server's "activities" setting replaces them.
/// </summary>
public class ActivityHandle
{
    private List<ActivityHandle.Activity> activities;

    public ActivityHandle()
    {
        this.activities = new List<ActivityHandle.Activity>();
        GameActivityDefination definition = ConfigurationLoader.Load<GameActivityDefination>("activities");
        if (definition == null)
        {
            return;
        }
        foreach (var desc in definition.描述KEY)
        {
            ActivityHandle.Activity activity = this.GetOrAddActivity(desc.活动类型);
            activity.buttonTextKey = desc.按钮文字;
            activity.detailDescKey = desc.详细描述;
            activity.detailGoalKey = desc.进度描述;
        }
        foreach (var row in definition.运营活动配置)
        {
            ActivityHandle.ActivityContent content = new ActivityHandle.ActivityContent(row.活动id, row.活动类型, row.目标数量, 0, false);
            foreach (var reward in definition.运营活动奖励)
            {
                if (reward.活动id == row.活动id)
                {
                    content.rewards.Add(new ResourceContent(reward.奖励类型, reward.奖励ID, reward.奖励数量));
                }
            }
            this.GetOrAddActivity(row.活动类型).activityContents.Add(content);
        }
    }

    /// <summary>
    /// Replaces every goal with the array's entries {id, type, goal, rewards, progress, claimed};
    /// progress and claimed may be left out. An entry of an unknown type is skipped. The
    /// description keys of each type stay.
    /// </summary>
    public void LoadDataFromJson(JSONArray activityArray)
    {
        if (activityArray == null)
        {
            return;
        }
        foreach (ActivityHandle.Activity activity in this.activities)
        {
            activity.activityContents.Clear();
        }
        foreach (JSONValue entry in activityArray)
        {
            JSONObject contentObj = entry.Obj;
            if (contentObj == null)
            {
                continue;
            }
            bool validType;
            ActivityType type = UtilityFunctions.StringToEnum<ActivityType>(contentObj.GetString("type"), out validType, default(ActivityType), true);
            if (!validType)
            {
                Logger.Error("Received activity of unknown type: " + contentObj.GetString("type"), false);
                continue;
            }
            ActivityHandle.ActivityContent content = new ActivityHandle.ActivityContent(contentObj.GetString("id"), type,
                (int)contentObj.GetNumber("goal"), (int)contentObj.GetNumber("progress"), contentObj.GetBoolean("claimed"));
            content.rewards.AddRange(Utility.LoadResourceContents(contentObj.GetArray("rewards")));
            this.GetOrAddActivity(type).activityContents.Add(content);
        }
    }

    /// <summary>
    /// The activities that have at least one goal, in the order their types were first met.
    /// </summary>
    public List<ActivityHandle.Activity> GetCurrentActivities()
    {
        return this.activities.FindAll(a => a.activityContents.Count > 0);
    }

    /// <summary>
    /// Null for a type with no activity.
    /// </summary>
    public ActivityHandle.Activity GetActivity(ActivityType type)
    {
        return this.activities.Find(a => a.type == type);
    }

    /// <summary>
    /// Claims the rewards of one goal. On success the server's answer is loaded into the profile
    /// (and its "activities", if sent, into the goals) and the goal is marked claimed before the
    /// callback gets the rewards; on failure the callback gets false and null.
    /// </summary>
    public void ClaimActivity(string id, Action<bool, List<ResourceContent>> callback)
    {
        GenericRequest request = new GenericRequest("activity/claim", "activityId", id);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            if (!NetworkRequestHandler.CheckResponseThenLoadGameState(json))
            {
                callback(false, null);
                return;
            }
            if (json.ContainsKey("activities"))
            {
                this.LoadDataFromJson(json.GetArray("activities"));
            }
            foreach (ActivityHandle.Activity activity in this.activities)
            {
                ActivityHandle.ActivityContent content = activity.activityContents.Find(c => c.id == id);
                if (content != null)
                {
                    content.claimed = true;
                }
            }
            callback(true, Utility.LoadResourceContents(json.GetArray("rewards")));
        });
    }

    private ActivityHandle.Activity GetOrAddActivity(ActivityType type)
    {
        ActivityHandle.Activity activity = this.GetActivity(type);
        if (activity == null)
        {
            activity = new ActivityHandle.Activity(type);
            this.activities.Add(activity);
        }
        return activity;
    }

    public class Activity
    {
        public ActivityType type;

        public string buttonTextKey;

        public string detailDescKey;

        public string detailGoalKey;

        public List<ActivityHandle.ActivityContent> activityContents;

        public Activity(ActivityType type)
        {
            this.type = type;
            this.activityContents = new List<ActivityHandle.ActivityContent>();
        }
    }

    public class ActivityContent
    {
        public string id;

        public ActivityType type;

        public bool claimed;

        public List<ResourceContent> rewards;

        private int goal;

        private int progress;

        public ActivityContent(string id, ActivityType type, int goal, int progress, bool claimed)
        {
            this.id = id;
            this.type = type;
            this.goal = goal;
            this.progress = progress;
            this.claimed = claimed;
            this.rewards = new List<ResourceContent>();
        }

        public int GetProgress()
        {
            return this.progress;
        }

        public int GetGoal()
        {
            return this.goal;
        }

        /// <summary>
        /// A goal can be claimed once its progress reaches the target, and only once.
        /// </summary>
        public bool CanClaim()
        {
            return !this.claimed && this.progress >= this.goal;
        }
    }
}
