using System.Collections.Generic;
using Spine;

/// <summary>
/// The customization item prototypes of the scene, built by init from the customization
/// definitions and looked up by prefabID.
/// </summary>
public class CustomizationItemList : SceneSingleton<CustomizationItemList>
{
    private Dictionary<string, CustomizationItem> prototypes = new Dictionary<string, CustomizationItem>();

    /// <summary>
    /// Rebuilds every prototype. A part with no configured slot path is logged by
    /// GetCustomizationSlotPath and left out of its item.
    /// </summary>
    public void init()
    {
        prototypes.Clear();
        foreach (CustomizationItemDefinition definition in CustomizationItemDefinitions.customizationItemDefinitions)
        {
            CustomizationItem item = new CustomizationItem();
            item.category = definition.category;
            if (definition.attachmentParts != null)
            {
                foreach (AttachmentInfo info in definition.attachmentParts)
                {
                    string slotPath = CustomizationItemDefinitions.GetCustomizationSlotPath(info.part);
                    if (slotPath == null)
                    {
                        continue;
                    }
                    item.AddPart(slotPath, new Attachment(info.attachmentName));
                }
            }
            prototypes[definition.prefabID] = item;
        }
    }

    /// <summary>
    /// Null for an unknown prefabID, or before init has run.
    /// </summary>
    public CustomizationItem GetItemPrototypeForprefabID(string prefabID)
    {
        CustomizationItem item;
        if (prefabID != null && prototypes.TryGetValue(prefabID, out item))
        {
            return item;
        }
        return null;
    }
}
