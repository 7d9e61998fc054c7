/*
 * Advertisement configuration asset with two tables whose rows are both keyed by AdId. Limit rows
 * give a limit type, count, a server-recorded flag and an ad type; reward rows give the resource
 * type, id and amount granted for that ad.
 */
using System;
using ObtaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "advertisements", menuName = "Monsu2/advertisements", order = 21)]
public class GameAdvertisementDefinitions : ScriptableObject
{
    [Table(typeof(GameAdLimit))]
    public GameAdLimitTable 广告列表;

    [Table(typeof(GameAdReward))]
	public GameAdRewardTable 奖励列表;


	[Serializable]
	public class GameAdLimit
	{
		public AdId 广告序号;
        public AdLimitType 限制类型;
		public int 限制数量;
        public bool 服务器记录;
        public AdType 广告类型;
	}

	[Serializable]
	public class GameAdLimitTable : DataTable<GameAdLimit>
	{
	}

    [Serializable]
    public class GameAdReward
    {
		public AdId 广告序号;
        public ResourceType 奖励类型;    
        public string 奖励id;
        public int 奖励数量;
    }

    [Serializable]
	public class GameAdRewardTable:DataTable<GameAdReward>
    {
    }
}
