using System;

/// <summary>
/// Only the id-and-level pair the level tables use is named by the files here.
/// </summary>
public class BattleFlowManager
{
    /// <summary>
    /// A skill or card of a boss level, by id and level.
    /// </summary>
    [Serializable]
    public class IDandLV
    {
        public string ID;
        public int LV;
    }
}
