/*
 * Creatable asset holding avatar rows; the Table attribute names AvatarDefinition as the row type.
 */
using ObtaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "avatar_definition_list", menuName = "Monsu2/AvatarDefinitions", order = 3)]
public class AvatarDefinitionList : ScriptableObject
{
	[Table(typeof(AvatarDefinition))]
	public AvatarDefinitionTable avatars;
}
