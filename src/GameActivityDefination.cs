/*
 * Activity configuration asset with three inspector tables. Content rows give an activity id, its
 * ActivityType, an event string and a target count. Reward rows reuse the same 活动id to attach a
 * resource type, id and amount. Description rows are keyed by ActivityType instead and hold three
 * text strings for the UI.
 */
using System;
using ObtaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "activities", menuName = "Monsu2/activities", order = 15)]
public class GameActivityDefination : ScriptableObject
{
	/// <summary>
	/// The Table attribute names the row type each table holds.
	/// </summary>
	[Table(typeof(GameActivityContentDef))]
    public GameActivityContentTable 运营活动配置;

	[Table(typeof(GameActivityRewardDef))]
    public GameActivityRewardTable 运营活动奖励;

	[Table(typeof(GameActivityDescDef))]
	public GameActivityDescTable 描述KEY;

	[Serializable]
	public class GameActivityContentDef
	{
        public string 活动id;
        public ActivityType 活动类型;
        public string 激活对应event;
        public int 目标数量;
	}
		
	[Serializable]
	public class GameActivityContentTable : DataTable<GameActivityContentDef>
	{
	}

	[Serializable]
	public class GameActivityRewardDef
	{
        public string 活动id;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
	}
		
	[Serializable]
	public class GameActivityRewardTable : DataTable<GameActivityRewardDef>
	{
	}

	[Serializable]
	public class GameActivityDescDef{
		public ActivityType 活动类型;
		public string 按钮文字;
		public string 详细描述;
		public string 进度描述;
	}



	[Serializable]
	public class GameActivityDescTable :DataTable<GameActivityDescDef>{
	}
}
