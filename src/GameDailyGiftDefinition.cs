using UnityEngine;
using System;

/// <summary>
/// Designer-edited asset holding the daily gift tables; only the normal and ad-gated tables are
/// declared as ObtaRa tables, so the lollipop counts stay plain integers.
/// </summary>
[CreateAssetMenu(fileName = "dailyGifts", menuName = "Monsu2/dailyGifts", order = 11)]
public class GameDailyGiftDefinition : ScriptableObject
{
    //免费领取的时间间隔
    public int 每日奖励间隔;
    public int 有广告概率;
    //普通每日奖励的表格地址
    [ObtaRa.Table(typeof(dailyGiftData))]
    public dailyGiftTable 每日奖励_普通;
    //每日奖励（需要看视频）的表格地址
    [ObtaRa.Table(typeof(dailyGiftData))]
    public dailyGiftTable 每日奖励_广告;
    //每日可领取次数（棒棒糖专用）
    public int 棒棒糖每日领取次数;
    //每次随机领取数量（棒棒糖专用）
    public int 棒棒糖每次领取数量;

    [Serializable]
    public class dailyGiftTable : ObtaRa.DataTable<dailyGiftData> { }

    /// <summary>
    /// One weighted row; the weight is relative to the other rows of the same table, not a
    /// percentage.
    /// </summary>
    [Serializable]
    public class dailyGiftData
    {
        //每日奖励的ID
        public string ID;
        //该奖励的概率
        public int 权重;
        //奖励的类型
        public ResourceType 奖励类型;
        //奖励的ID
        public string 奖励ID;
        //奖励的数量
        public int 奖励数量;
    }
}
