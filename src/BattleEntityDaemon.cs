using UnityEngine;

/// <summary>
/// Marks an object as the seat of an active battle entity; every ActiveBattleEntity requires one.
/// </summary>
public class BattleEntityDaemon : MonoBehaviour
{
}
