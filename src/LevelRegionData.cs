using System;

/// <summary>
/// One region of the PVE map: how many levels it holds.
/// </summary>
[Serializable]
public class LevelRegionData
{
    public int 关卡数;
}
