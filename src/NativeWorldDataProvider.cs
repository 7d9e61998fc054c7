using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NativeWorldDataProvider : WorldDataProvider {
	protected WorldDataProvider.LevelDefinition currentLevelData;

	public WorldDataProvider.WorldDefinition[] worldDatas;
    public WorldDataProvider.WorldDefinition[] classicWorldDatas;
    public WorldDataProvider.WorldDefinition[] matchWorldDatas;

    public FeverDefinition feverData;

	public LevelDefinition tutorialData;

	protected bool truncated;

	/// <summary>
	/// Keeps a random subset of maxPartCountPerTheme parts per difficulty, without repeats.
	/// </summary>
	protected void Truncate(List<SectionDefinition> sections) {
		List<WorldPart> removedParts = null;
		foreach (var section in sections) {
			foreach (var difficulty in section.difficulties) {
				if (difficulty.parts.Length > maxPartCountPerTheme) {
					if (removedParts == null)
						removedParts = new List<WorldPart>();

					// The list is cleared after each difficulty, so picks come only from that
					// difficulty's parts.
					removedParts.AddRange(difficulty.parts);
					difficulty.parts = new WorldPart[maxPartCountPerTheme];
					for (int i = 0; i < maxPartCountPerTheme; ++i) {
						int index = Random.Range(0, removedParts.Count);
						difficulty.parts[i] = removedParts[index];
						removedParts.RemoveAt(index);
					}
					removedParts.Clear();
				}
			}
		}
	}

    [System.Serializable]
    public class LevelDefinitionSet {
        public WorldDataProvider.LevelDefinition[] difficulties;
    }

	public override WorldDataProvider.LevelDefinition GetLevelData() {
		return currentLevelData;
	}
	
	public override WorldDataProvider.WorldDefinition GetWorldData() {
		// Indexed by region; an out-of-range region throws.
		return worldDatas[GameInitializer.currentRegionIndex];
	}

    public override WorldDataProvider.WorldDefinition GetClassicData()
    {
        return classicWorldDatas[GameInitializer.currentRegionIndex];
    }

	public override IEnumerator InitializeSequence() {
		yield break;
	}
	
	/// <summary>
	/// Default true returns the PVE fever set.
	/// </summary>
	public override WorldDataProvider.FeverDefinitionPart GetFeverData(bool isPVE = true) {
		if(isPVE)
			return feverData.PVEFever;
		else
			return feverData.PVPFever;
	}
	
	/// <summary>
	/// Unknown world types get no starting part.
	/// </summary>
	public override WorldPart GetStartPart() {
		if (GameInitializer.currentWorldType == WorldType.Endless)
            return worldDatas[GameInitializer.currentRegionIndex].startingPart;
        else if(GameInitializer.currentWorldType == WorldType.Classic)
            return classicWorldDatas[GameInitializer.currentRegionIndex].startingPart;
        else if(GameInitializer.currentWorldType == WorldType.Match)
            return matchWorldDatas[GameInitializer.currentRegionIndex].startingPart;
        else
            return null;
	}

    public override WorldDataProvider.WorldDefinition GetMatchData()
    {
        return matchWorldDatas[GameInitializer.currentRegionIndex];
    }
}
