/// <summary>
/// The mission of the PVE level being played: built on the ready screen, counted during the run.
/// </summary>
public class MissionManager
{
    public Mission CurrentActiveMission { get; private set; }

    /// <summary>
    /// Replaces the active mission with the goals of the chosen level: a boss level gets a
    /// KillBossMission, any other level a Mission.
    /// </summary>
    public void InstantiateActiveMission(int scene, int level, LevelDifficulty difficulty)
    {
        this.Reset();
        LevelData levelData = GameDatas.levels.GetLevelData(scene, level, (int)difficulty);
        this.CurrentActiveMission = levelData.类型 == LevelType.Boss ? new KillBossMission(levelData) : new Mission(levelData);
    }

    /// <summary>
    /// Runs once a frame during the run.
    /// </summary>
    public void Update()
    {
        if (this.CurrentActiveMission != null)
        {
            this.CurrentActiveMission.Update();
        }
    }

    /// <summary>
    /// The active mission stops counting and is dropped.
    /// </summary>
    public void Reset()
    {
        if (this.CurrentActiveMission != null)
        {
            this.CurrentActiveMission.StopCounting();
        }
        this.CurrentActiveMission = null;
    }
}
