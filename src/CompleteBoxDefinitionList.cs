/*
 * Asset holding the completion box definitions that CompleteBoxDefinitions loads by file name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "completeBox_definitions", menuName = "Backkom/CompleteBoxDefinitions", order = 5)]
public class CompleteBoxDefinitionList : ScriptableObject
{
    public CompleteBoxDefinition[] definitions;
}
