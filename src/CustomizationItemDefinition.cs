/*
 * Holds the customization item list and a lookup from CustomizationPart to slot path. Both are
 * built once, in the static constructor, from the "customization_item_definitions" asset loaded
 * through ConfigurationLoader. GetCustomizationSlotPath then reads that lookup.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One customization entry: prefab id, category, source skeleton name and the attachment parts it
/// adds.
/// </summary>
[Serializable]
public class CustomizationItemDefinition
{
    public String prefabID;
    public customizationCategory category;
    public String sourceSkeletonName;
    public AttachmentInfo[] attachmentParts;
}

/// <summary>
/// One row of the part-to-slot-path mapping stored in the asset.
/// </summary>
[Serializable]
public class CategotyToSlotPathDefinition
{
    public CustomizationPart part;
    public String path;
}

public static class CustomizationItemDefinitions
{
    /// <summary>
    /// Runs once, on first use of the class; Dictionary.Add throws on a repeated part, which makes
    /// the type initializer fail.
    /// </summary>
    static CustomizationItemDefinitions()
    {
        CustomizationItemDefinitionList customizationItems = ConfigurationLoader.Load<CustomizationItemDefinitionList>("customization_item_definitions");
        customizationItemDefinitions = new List<CustomizationItemDefinition>();
        foreach (CustomizationItemDefinition customizationItem in customizationItems.customizationDefinitions)
        {
            customizationItemDefinitions.Add(customizationItem);

        }
		customizationPartToSlotPath = new Dictionary<CustomizationPart, string> ();
		foreach (CategotyToSlotPathDefinition definition in customizationItems.customizationCategotyToSlotPaht) {
			customizationPartToSlotPath.Add (definition.part,definition.path);
		}
    }

    public static List<CustomizationItemDefinition> customizationItemDefinitions
    {
        get; private set;
    }
    private static Dictionary< CustomizationPart , string > customizationPartToSlotPath;

    public static string GetCustomizationSlotPath( CustomizationPart part)
    {
		// An unmapped part logs an error and yields null, so callers must handle null.
		if (!customizationPartToSlotPath.ContainsKey (part)) {
			Logger.Error ("no customization slot Path for category:" + part);
			return null;
		}
		return customizationPartToSlotPath [part];
    }
}
