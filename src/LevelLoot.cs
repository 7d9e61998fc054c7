using System;

/// <summary>
/// One loot kind a level can drop; key is the level id "difficulty-region-level".
/// </summary>
[Serializable]
public class LevelLoot
{
    public string key;
    public ResourceType 类型;
    public string id;
}
