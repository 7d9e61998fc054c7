/*
 * Editor-created asset holding the item rows and part-to-slot-path rows that
 * CustomizationItemDefinitions loads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "customization_item_definitions", menuName = "Backkom/CustomizationItems", order = 12)]
public class CustomizationItemDefinitionList : ScriptableObject
{
    public CustomizationItemDefinition[] customizationDefinitions; //配置类
    public CategotyToSlotPathDefinition[] customizationCategotyToSlotPaht;
}
