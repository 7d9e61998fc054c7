using UnityEngine;

/// <summary>
/// The bar that shows while a booster modifier (raised card levels) is in force.
/// </summary>
public class UI_AddBar : MonoBehaviour
{
    public GameObject addBar;

    public void ReNew()
    {
        if (addBar != null)
        {
            addBar.SetActive(Singleton<GameState>.Instance.isCardsLevelModifierEnabled);
        }
    }
}
