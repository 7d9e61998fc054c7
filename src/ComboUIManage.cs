using UnityEngine;

/// <summary>
/// The combo display, referenced by IngameController; the first commit calls nothing on it.
/// </summary>
public class ComboUIManage : MonoBehaviour
{
}
