using UnityEngine;

/// <summary>
/// The run's main camera controller, held by IngameController, which calls nothing on it.
/// </summary>
public class IngameCameraController : MonoBehaviour
{
}
