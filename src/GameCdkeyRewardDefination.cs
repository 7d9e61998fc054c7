/*
 * Cdkey reward asset with one table; each row ties a numeric cdkey_id to a resource type, reward
 * id and amount, and several rows may share an id.
 */
using System;
using ObtaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "cdkeyRewards", menuName = "Monsu2/cdkeyRewards", order = 14)]
public class GameCdkeyRewardDefination : ScriptableObject
{
	[Table(typeof(GameCdkeyReward))]
    public  GameCdkeyRewardTable cdkey奖励;
    
    [Serializable]
    public class GameCdkeyReward
    {
        public int cdkey_id;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
    }
    
    [Serializable]
    public class GameCdkeyRewardTable : DataTable<GameCdkeyReward>
    {
    }
    
}
