using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A main or daily task: what it counts, its goal, its rewards and the player's progress on it.
/// </summary>
public class Task
{
    public Sprite icon;
    public string taskId;
    public int completeCount;
    public string localizationNameKey;
    public string localizationDescriptionKey;
    public TaskType type;
    /// <summary>
    /// The main task that must come before this one; daily tasks have none.
    /// </summary>
    public string requiredMainTask;
    public string target;
    public List<ResourceContent> rewards;

    public int progress;
    public bool claimed;

    public void SetProgress(int progress, bool claimed)
    {
        this.progress = progress;
        this.claimed = claimed;
    }
}
