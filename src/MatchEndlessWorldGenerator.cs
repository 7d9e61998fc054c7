using UnityEngine;

/// <summary>
/// Endless generator reading the match world definition.
/// </summary>
public class MatchEndlessWorldGenerator : EndlessWorldGenerator
{
	protected override WorldDataProvider.WorldDefinition GetWorldData()
	{
		return dataProvider.GetMatchData();
	}
}
