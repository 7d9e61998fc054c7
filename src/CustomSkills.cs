using UnityEngine;

/// <summary>
/// Added to the hero by IngameController.PreInitialize; nothing calls anything on it.
/// </summary>
public class CustomSkills : MonoBehaviour
{
}
