using UnityEngine;

/// <summary>
/// Holder of the run's carriers, referenced by IngameController; the active carrier is kept on
/// IngameController.currentActiveCarrier, and the first commit calls nothing on this.
/// </summary>
public class CarrierController : MonoBehaviour
{
}
