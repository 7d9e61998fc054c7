/*
 * Asset holding the character definition array that CharacterDefinitions loads under the same file
 * name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "chars_definitions", menuName = "Backkom/CharsData", order = 2)]
public class CharacterDefinitionList : ScriptableObject
{
	public CharacterDefinition[] definitions;
}
