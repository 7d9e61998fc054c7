using UnityEngine;

/// <summary>
/// Holder of the run's carriers, referenced by IngameController; the dash carrier is looked up
/// under it, and the active carrier is kept on IngameController.currentActiveCarrier.
/// </summary>
public class CarrierController : MonoBehaviour
{
}
