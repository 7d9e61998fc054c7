/*
 * Holds the main and daily task definitions, keyed by task ID. The constructor builds Task objects
 * from the "tasks" table and attaches reward rows to them. It also copies event strings from the
 * table into static GameEventString fields, so constructing this class sets that shared state. The
 * LoadNewSettings methods update the existing Task objects in place, so references held elsewhere
 * see the new values. The main-task update also removes any task the JSON does not list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using ObtaRa;
using Monsu.JSON;
using System.Linq;

public class GameDataTasks
{
    public GameDataTasks()
    {
        mainTasksDict = new Dictionary<string, Task>();
        dailyTasksDict = new Dictionary<string, Task>();
        GameTaskDefinitions def = ConfigurationLoader.Load<GameTaskDefinitions>("tasks");
        foreach (var mainTask in def.主线任务)
        {
            Task task = new Task();
            task.icon = mainTask.图标;
            task.taskId = mainTask.任务ID;
            task.completeCount = mainTask.任务目标;
            task.localizationNameKey = mainTask.名字翻译;
            task.localizationDescriptionKey = mainTask.描述翻译;
            task.type = mainTask.任务类型;
            // Only main tasks get a prerequisite; daily tasks never set requiredMainTask.
            task.requiredMainTask = mainTask.前置任务ID;
            task.target = mainTask.Target;
            mainTasksDict[mainTask.任务ID] = task;
        }
        foreach (var dailyTask in def.每日任务)
        {
            Task task = new Task();
            task.icon = dailyTask.图标;
            task.taskId = dailyTask.任务ID;
            task.completeCount = dailyTask.任务目标;
            task.localizationNameKey = dailyTask.名字翻译;
            task.localizationDescriptionKey = dailyTask.描述翻译;
            task.type = dailyTask.任务类型;
            task.target = dailyTask.Target;
            dailyTasksDict[dailyTask.任务ID] = task;
        }
        // Reward rows are processed after all tasks exist. Rows for unknown task IDs are dropped
        // silently. A task with no reward rows keeps rewards as null.
        foreach (var taskReward in def.主线任务奖励)
        {
            ResourceContent rc = new ResourceContent(taskReward.奖励类型, taskReward.奖励ID, taskReward.奖励数量);
            if (mainTasksDict.ContainsKey(taskReward.任务ID))
            {
                Task task = mainTasksDict[taskReward.任务ID];
                if (task.rewards == null)
                {
                    task.rewards = new List<ResourceContent>();
                }
                task.rewards.Add(rc);
            }
        }
        foreach (var taskReward in def.每日任务奖励)
        {
            ResourceContent rc = new ResourceContent(taskReward.奖励类型, taskReward.奖励ID, taskReward.奖励数量);
            if (dailyTasksDict.ContainsKey(taskReward.任务ID))
            {
                Task task = dailyTasksDict[taskReward.任务ID];
                if (task.rewards == null)
                {
                    task.rewards = new List<ResourceContent>();
                }
                task.rewards.Add(rc);
            }
        }


        // These static assignments replace any earlier values each time the class is constructed.
        GameEventString.GorillaShake = def.猩猩制造地震;
        GameEventString.GreedyLionEat = def.骑狮子吃掉敌人;
        GameEventString.WitchSheep = def.女巫变羊;
        GameEventString.YetiFreeze = def.雪人冰冻敌人;
        GameEventString.BuffaloBeat = def.骑野牛撞飞敌人;
        GameEventString.HornetAttack = def.马蜂攻击敌人;
        GameEventString.TornadoAttack = def.发动龙卷风;
        GameEventString.CatFillGap = def.喵仙人填平道路;
        GameEventString.SpiderNetHitBoss = def.蜘蛛网BOSS;
    }

    public IEnumerable<Task> GetAllMainTasks()
    {
        return mainTasksDict.Values;
    }

    public bool MainTaskContainsTask(string id)
    {
        return mainTasksDict.ContainsKey(id);
    }

    /// <summary>
    /// Unknown IDs are ignored without a warning.
    /// </summary>
    public void SetMainTaskProgress(string id, int progress, bool claimed)
    {
        if (!mainTasksDict.ContainsKey(id))
            return;

        mainTasksDict[id].SetProgress(progress, claimed);
    }

    public Task GetMainTask(string id)
    {
        return mainTasksDict.ContainsKey(id) ? mainTasksDict[id] : null;
    }
    
    public Task GetDailyTask(string id)
    {
        return dailyTasksDict.ContainsKey(id) ? dailyTasksDict[id] : null;
    }

    public void LoadNewSettings_main(JSONArray mainTasksArray)
    {
        if (mainTasksArray == null)
        {
            return;
        }
        // This set records the IDs the JSON mentions, so any task left out can be removed
        // afterwards.
        HashSet<string> mainTasksInSetting = new HashSet<string>();
        for (int i = 0; i < mainTasksArray.Length; i++)
        {
            JSONObject task = mainTasksArray[i].Obj;
            string id = task.GetString("id");
            // The JSON can only update tasks that already exist. An unknown ID is logged and never
            // added.
            if (!mainTasksDict.ContainsKey(id))
            {
                Logger.Warning("not contains main task of ID:" + id);
                continue;
            }
            mainTasksInSetting.Add(id);
            string target = string.Empty;
            if (task.ContainsKey("target"))
            {
                target = task.GetString("target");
            }
            TaskType type = GetTaskType(task.GetString("type"));
            int completeCount = (int)task.GetNumber("goal");
            // rewards is replaced outright, not merged with the table rewards.
            List<ResourceContent> rewards = Utility.LoadResourceContents(task.GetArray("rewards"));
            mainTasksDict[id].type = type;
            mainTasksDict[id].completeCount = completeCount;
            mainTasksDict[id].rewards = rewards;
            mainTasksDict[id].target = target;
            // preTask is changed only when the JSON has it; otherwise the earlier prerequisite
            // stays.
            if (task.ContainsKey("preTask"))
            {
                string preTask = task.GetString("preTask");
                mainTasksDict[id].requiredMainTask = preTask;
            }
        }
        // The IDs to remove are gathered first, because removing from a Dictionary while
        // enumerating its Keys throws InvalidOperationException. For example, if the table has A,
        // B and C and the JSON lists A and C, B is removed.
        List<string> deleteMainTasks = new List<string>();
        foreach (var taskId in mainTasksDict.Keys)
        {
            if (!mainTasksInSetting.Contains(taskId))
            {
                deleteMainTasks.Add(taskId);
            }
        }
        foreach (var taskId in deleteMainTasks)
        {
            mainTasksDict.Remove(taskId);
        }
    }

    /// <summary>
    /// Works like the main-task update, without prerequisites and without removal, so daily tasks
    /// left out of the array keep their current values.
    /// </summary>
    public void LoadNewSettings_daily(JSONArray dailyArray)
    {
        if (dailyArray == null)
        {
            return;
        }
        for (int i = 0; i < dailyArray.Length; i++)
        {
            JSONObject task = dailyArray[i].Obj;
            string id = task.GetString("id");
            if (!dailyTasksDict.ContainsKey(id))
            {
                Logger.Warning("not contains daily task of ID:" + id);
                continue;
            }
            string target = string.Empty;
            if (task.ContainsKey("target"))
            {
                target = task.GetString("target");
            }
            TaskType type = GetTaskType(task.GetString("type"));
            int completeCount = (int)task.GetNumber("goal");
            List<ResourceContent> rewards = Utility.LoadResourceContents(task.GetArray("rewards"));
            dailyTasksDict[id].type = type;
            dailyTasksDict[id].completeCount = completeCount;
            dailyTasksDict[id].rewards = rewards;
            dailyTasksDict[id].target = target;
        }
    }

    public TaskType GetTaskType(string typeString)
    {
        bool success;
        // The pve_success passed here is discarded on failure. An unparsable string such as "xyz"
        // yields soldier_kill_count from the line below.
        TaskType type = UtilityFunctions.StringToEnum<TaskType>(typeString, out success, TaskType.pve_success);
        if (success)
            return type;
        return TaskType.soldier_kill_count;
    }

    Dictionary<string, Task> mainTasksDict;
    Dictionary<string, Task> dailyTasksDict;
}
