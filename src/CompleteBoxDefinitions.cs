/*
 * Loads the completion box asset once, on first use, and exposes its definitions as an array or by
 * position.
 */
using UnityEngine;

public static class CompleteBoxDefinitions
{
    static CompleteBoxDefinitionList list;

    static CompleteBoxDefinitions()
    {
        list = ConfigurationLoader.Load<CompleteBoxDefinitionList>("completeBox_definitions");
    }

    public static CompleteBoxDefinition[] CompleteBoxDefinitionsList
    {
        get
        {
            return list.definitions;
        }
    }

    /// <summary>
    /// Gives null instead of throwing for an index outside 0 to Length-1; e.g. index 3 of three
    /// boxes gives null.
    /// </summary>
    public static CompleteBoxDefinition GetCompleteBoxDefinition(int index)
    {
        CompleteBoxDefinition[] completeBoxes = list.definitions;
        if (index >= 0 && index < completeBoxes.Length)
        {
            return completeBoxes[index];
        }
        return null;
    }
}
