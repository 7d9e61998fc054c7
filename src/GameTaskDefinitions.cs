/*
 * Holds task data as a Unity asset made from the Monsu2 asset menu. Its tables only hold rows. A
 * reward row belongs to a task only through an equal 任务ID string, so renaming a task's 任务ID cuts
 * it off from its rewards.
 */
using System;
using ObtaRa;
using UnityEngine;

/// <summary>
/// Main and daily task tables with their reward rows, and the target strings of the card-effect
/// events (GameEventString).
/// </summary>
[CreateAssetMenu(fileName = "tasks", menuName = "Monsu2/tasks", order = 8)]
public class GameTaskDefinitions : ScriptableObject
{
    [Table(typeof(GameMainTaskDefinition))]
    public GameMainTaskTable 主线任务;

    [Table(typeof(GameDailyTaskDefinition))]
    public GameDailyTaskTable 每日任务;

    [Table(typeof(GameTaskReward))]
    public GameTaskRewardTable 主线任务奖励;

    /// <summary>
    /// Main and daily rewards share the GameTaskReward row type, so both reward tables have the
    /// same columns.
    /// </summary>
    [Table(typeof(GameTaskReward))]
    public GameTaskRewardTable 每日任务奖励;

    /// <summary>
    /// There are nine strings, as many as GameEventString has fields.
    /// </summary>
    public string 猩猩制造地震;
    public string 骑狮子吃掉敌人;
    public string 女巫变羊;
    public string 雪人冰冻敌人;
    public string 骑野牛撞飞敌人;
    public string 马蜂攻击敌人;
    public string 发动龙卷风;
    public string 喵仙人填平道路;
    public string 蜘蛛网BOSS;

    [Serializable]
    public class GameMainTaskDefinition
    {
        public Sprite 图标;
        public string 任务ID;
        public int 任务目标;
        public string 名字翻译;
        public string 描述翻译;
        public TaskType 任务类型;
        /// <summary>
        /// Only main tasks have a prerequisite column; the daily task row type has none.
        /// </summary>
        public string 前置任务ID;
        public string Target;
    }

    [Serializable]
    public class GameMainTaskTable : DataTable<GameMainTaskDefinition>
    {
    }

    /// <summary>
    /// Has the same columns as the main task row, minus 前置任务ID.
    /// </summary>
    [Serializable]
    public class GameDailyTaskDefinition
    {
        public Sprite 图标;
        public string 任务ID;
        public int 任务目标;
        public string 名字翻译;
        public string 描述翻译;
        public TaskType 任务类型;
        public string Target;
    }

    [Serializable]
    public class GameDailyTaskTable : DataTable<GameDailyTaskDefinition>
    {
    }

    /// <summary>
    /// One reward of a task; several rows with the same 任务ID give several rewards.
    /// </summary>
    [Serializable]
    public class GameTaskReward
    {
        public string 任务ID;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
    }

    [Serializable]
    public class GameTaskRewardTable : DataTable<GameTaskReward>
    {
    }
}
