using UnityEngine;

/// <summary>
/// Marks a spot of a world part that varies between plays. WorldPart collects them (sorted by x
/// like its other children); nothing else uses them.
/// </summary>
public class Randomizer : MonoBehaviour
{
}
