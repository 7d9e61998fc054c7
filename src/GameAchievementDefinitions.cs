/*
 * Inspector-edited achievement table: each row has an id, a task type, an icon, localization keys
 * for the name and description, a target count, a prerequisite achievement id, a reward type, id
 * and amount, and a Target string.
 */
using System;
using ObtaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "achievements", menuName = "Monsu2/achievements", order = 6)]
public class GameAchievementDefinitions : ScriptableObject
{
	/// <summary>
	/// The Header texts only label the table in the inspector, listing the task type names it
	/// supports.
	/// </summary>
	[Table(typeof(GameAchievementDefinition)), Header ("soldier_kill_count,boss_kill_count,boss_level_max_count,card_effect_count"), Header ("任务类型支持distance_count,diamonds_count,cards_owned")]
	public GameAchievementTable 成就列表;


	[Serializable]
	public class GameAchievementDefinition
	{
        public string 成就ID;
        public TaskType 任务类型;
        public Sprite 成就图标;
        public string 名字Key;
        public string 描述Key;
        public int 成就目标;
        public string 前置成就;
        public ResourceType 奖励类型;
        public string 奖励id;
        public int 奖励数量;
		public string Target;

	}

	[Serializable]
	public class GameAchievementTable : DataTable<GameAchievementDefinition>
	{
	}
}
