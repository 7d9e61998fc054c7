/*
 * Game-wide tuning values edited in the inspector: card draw limits, stamina regeneration, score
 * and coin conversion factors, starting resources and cards, PVP and PVE rewards and costs,
 * rename, daily task, character level-up and grade-up settings. It holds only data and no logic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Monsu;
using Monsu.JSON;

[CreateAssetMenu(fileName = "game_configs", menuName = "Backkom/GameConfig", order = 3)]
public class GameConfiguration : ScriptableObject{
	/// <summary>
	/// Header attributes only label fields in the inspector; they do not affect the values.
	/// </summary>
	[Header("金币抽卡最大次数")]
	public int maxCardDealByCointTimes;
	[Header("宝石抽卡1最大次数")]
	public int maxCardDealByGem1Times;
	[Header("宝石抽卡2最大次数")]
	public int maxCardDealByGem2Times;

	/// <summary>
	/// 体力恢复的间隔 单位 s
	/// </summary>
	[Header("体力恢复间隔")]
	public float StaminaRegenerationTime;

	/// <summary>
	/// 体力恢复上限
	/// </summary>
	[Header("体力自然恢复的上限")]
	public int MaxRegeneratedStamina;

	/// <summary>
	/// 金币的计算公式中， 距离除以 coinDivision = 金币数量
	/// </summary>
	[Header("分数到金币的除法换算")]
	public float coinDivision;

	/// <summary>
	/// 钻石转换成分数基数
	/// </summary>
	[Header("水晶算分倍率")]
	public float DiamondScoreMultiplier;

	[Header("距离算分倍率")]
	public float DistanceScoreMultiplier;

	[Header("每关最大金币数量")]
	public float MaxCoinsPerLevel;

	[Header("水晶购买金币比例")]
	public float CoinsPerGem;

	/// <summary>
	/// 开局参数
	/// </summary>
	[Header("初始体力")]
	public int initialHearts;
	[Header("初始金币")]
	public int initialCoins;
	[Header("初始钻石")]
	public int initialGems;
	[Header("初始积分")]
	public int initialPoints;
	[Header("初始卡牌")]
	public string[] initialCards;



	/// <summary>
	/// PVP
	/// </summary>
	[Header("PVP胜利获得的积分")]
	public int pointsPerPvpGame;
	[Header("PVP胜利金币")]
	public int coinsPerPvpWinGame;
	[Header("PVP失败金币")]
	public int coinsPerPvpLoseGame;
	[Header("PVP体力消耗")]
	public int heartCost_PVP;

	/// <summary>
	/// PVP刷新次数记录
	/// </summary>
	[Header("PVP免费刷新次数")]
	public int freeRefreshCount = 0;
	[Header("PVP钻石刷新次数")]
	public int[] gemRefreshCount;
	[Header("PVP刷新消耗钻石")]
	public int[] refreshPVPCost;

	/// <summary>
	/// PVE
	/// </summary>
	[Header("PVE_BOSS胜利金币")]
	public int coinsPerPveBossWinGame;
	[Header("PVE_BOSS失败金币")]
	public int coinsPerPveBossLoseGame;


	/// <summary>
	/// 改名
	/// </summary>
	[Header("免费改名次数")]
	public int freeRenameTimes;
	[Header("改名钻石消耗")]
	public int renameGems;

	/// <summary>
	/// 每日任务
	/// </summary>
	[Header("每天生成的每日任务数")]
	public int dailyTaskCount;
	[Header("每日任务刷新钻石")]
	public int dailyTaskRefreshGems;
	[Header("每日任务刷新最大次数")]
	public int maxDailyTaskRefreshCount;

	[Header("角色升级消耗")]
	public List<int> charLevelUpCosts = new List< int > ();
	[Header("角色升星配置")]
	public List<CharacterGradeUpInfo> charGradeUpInfos = new List<CharacterGradeUpInfo>();


	/// <summary>
	/// One grade-up step: the level cap it relates to and the ResourceContent cost paid.
	/// </summary>
	[Serializable]
	public class CharacterGradeUpInfo
	{
		public int levelCap;
		public ResourceContent cost;
	}		
}
