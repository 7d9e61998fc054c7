using System;

/// <summary>
/// The fixed reward for clearing a level the first time; 关卡ID is "difficulty-region-level".
/// </summary>
[Serializable]
public class LevelFirstGeneralReward
{
    public string 关卡ID;
    public ResourceType 类型;
    public string 奖励ID;
}
