using UnityEngine;

/// <summary>
/// The combo display, referenced by IngameController, which calls nothing on it.
/// </summary>
public class ComboUIManage : MonoBehaviour
{
}
