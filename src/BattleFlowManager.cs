using System;

/// <summary>
/// Holds the id-and-level pair that the level tables use for a boss level's skills and cards.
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
