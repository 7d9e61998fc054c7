/*
 * Serializable reward entries, grouped into the reward list of one completion box.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MissionReward
{
    public ResourceType type;
    public int amount;
    public string id;
}

[System.Serializable]
public class CompleteBoxDefinition
{
    public List<MissionReward> rewards;
}
