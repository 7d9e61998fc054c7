/*
 * Endless generator that plays the classic world definitions.
 */
using UnityEngine;

public class ClassicEndlessWorldGenerator : EndlessWorldGenerator {
	protected override WorldDataProvider.WorldDefinition GetWorldData()
	{
		return dataProvider.GetClassicData();
	}
}
