using System;

/// <summary>
/// One reward of a star chest; key is "difficulty-region-starGoal".
/// </summary>
[Serializable]
public class StarReward
{
    public string key;
    public ResourceType 类型;
    public int 数量;
    public string id;
}
