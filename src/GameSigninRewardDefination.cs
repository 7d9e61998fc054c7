using System;
using ObtaRa;
using UnityEngine;

/// <summary>
/// Sign-in rewards; several rows with the same 签到日期 give that day several rewards.
/// </summary>
[CreateAssetMenu(fileName = "signinGifts", menuName = "Monsu2/signinGifts", order = 13)]
public class GameSigninRewardDefination : ScriptableObject
{
    [Table(typeof(GameSigninReward))]
    public GameSigninRewardTable 签到奖励;

    [Serializable]
    public class GameSigninReward
    {
        public int 签到日期;
        public ResourceType 奖励类型;
        public string 奖励ID;
        public int 奖励数量;
    }

    [Serializable]
    public class GameSigninRewardTable : DataTable<GameSigninReward>
    {
    }
}
