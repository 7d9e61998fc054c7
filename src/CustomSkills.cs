using UnityEngine;

/// <summary>
/// Added to the hero by IngameController.PreInitialize; the first commit calls nothing on it.
/// </summary>
public class CustomSkills : MonoBehaviour
{
}
