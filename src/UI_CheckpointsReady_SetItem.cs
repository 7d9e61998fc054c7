using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One consumable of the ready screen's grid: its icon, its name and how many the player owns.
/// </summary>
public class UI_CheckpointsReady_SetItem : MonoBehaviour
{
    public Image icon;
    public Text nameText;
    public Text amountText;

    public ConsumableType itemType { get; private set; }

    public void InitItem(ConsumableDefinition def)
    {
        itemType = def.类型;
        icon.sprite = def.默认图标;
        nameText.text = Translatable.GetTranslation(def.nameKey);
        RefreshItem();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the amount owned now.
    /// </summary>
    public void RefreshItem()
    {
        amountText.text = Singleton<GameState>.Instance.Consumables.GetConsumableCount(itemType).ToString();
    }
}
