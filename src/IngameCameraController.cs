using UnityEngine;

/// <summary>
/// The run's main camera controller, referenced by IngameController; the first commit calls nothing
/// on it.
/// </summary>
public class IngameCameraController : MonoBehaviour
{
}
