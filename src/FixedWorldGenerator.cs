/*
 * Plays a single level. Pregenerate instantiates inactive copies of the level theme and the PVE
 * fever theme, and registers each distinct part of the fixed, cycle and fever segments once.
 * GetNextPart then hands out the fixed segments in order, followed by the cycle segments repeated
 * without end. nextPartIndex is the only run state. Fever transitions switch between the fever
 * theme and the level theme.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FixedWorldGenerator : WorldGenerator {
	protected int nextPartIndex;
	
	protected override bool isPVE
	{
		get { return true; }
	}
	
	protected override void Pregenerate() {
		HashSet<string> alreadyGenerated = new HashSet<string>();
		Dictionary<string, int> neededObjects = new Dictionary<string, int>();
		
		WorldDataProvider.LevelDefinition levelData = dataProvider.GetLevelData();
		
		// The level's theme reference is replaced with an inactive instance; the fever transitions
		// and GetCurrentTheme read levelData.theme.
		levelData.theme = UnityEngine.Object.Instantiate(levelData.theme);
		levelData.theme.gameObject.SetActive(false);
		
		PregeneratePartSet(levelData.fixedSegments, alreadyGenerated, neededObjects);
		PregeneratePartSet(levelData.cycleSegments, alreadyGenerated, neededObjects);
		
		WorldDataProvider.FeverDefinitionPart feverData = dataProvider.GetFeverData(isPVE);
		feverData.theme = UnityEngine.Object.Instantiate(feverData.theme);
		feverData.theme.gameObject.SetActive(false);
		
		PregeneratePartSet(feverData.feverParts, alreadyGenerated, neededObjects);
		
		PregenerateNeededObjects(neededObjects);
	}

	/// <summary>
	/// Names seen in earlier sets are skipped, so a part shared by the fixed, cycle and fever sets
	/// is registered once.
	/// </summary>
	protected void PregeneratePartSet(WorldPart[] partSet, HashSet<string> alreadyGenerated, Dictionary<string, int> neededObjects) {
		foreach (var part in partSet) {
			if (!alreadyGenerated.Contains(part.name)) {
				PregeneratePart(part, neededObjects);
				alreadyGenerated.Add(part.name);
			}
		}
	}

	protected override WorldPart GetNextPart() {
		WorldDataProvider.LevelDefinition levelData = dataProvider.GetLevelData();
		
		// The index is consumed even when the call returns null, so every call moves forward one
		// slot.
		int currentPartIndex = nextPartIndex++;
		
		if (currentPartIndex >= 0) {
			int partIndexInCycle = currentPartIndex - levelData.fixedSegments.Length;
			// Cycle segments are optional: a level without them ends after its fixed segments.
			if (partIndexInCycle >= 0 && levelData.cycleSegments.Length == 0) {
				return null;
			}
			// Example with 3 fixed and 2 cycle segments: indices 0 to 2 give fixed[0..2], then 3
			// gives cycle[0], 4 gives cycle[1], 5 gives cycle[0].
			WorldPart part = partIndexInCycle < 0 ? levelData.fixedSegments[currentPartIndex] : levelData.cycleSegments[partIndexInCycle % levelData.cycleSegments.Length];
			
			return ObjectPool.Get<WorldPart>(part);
		} else {
			DebugUtil.Error("currentPartIndex out of range");
			return null;
        }
	}
	
	protected override Theme GetCurrentTheme() {
		WorldDataProvider.LevelDefinition levelData = dataProvider.GetLevelData();
		return levelData.theme;
	}
	
	protected override void TransitionToFeverTheme() {
		WorldDataProvider.FeverDefinitionPart feverData = dataProvider.GetFeverData(isPVE);
		SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(feverData.theme, false);
	}
	
	protected override void TransitionFromFeverTheme() {
		WorldDataProvider.LevelDefinition levelData = dataProvider.GetLevelData();
		SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(levelData.theme, false);
	}
}
