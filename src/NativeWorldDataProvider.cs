/*
 * Supplies world definitions from inspector arrays indexed by the selected region.
 * InitializeSequence loads the level for fixed and tutorial runs, taking it from a level asset or
 * from the world_definitions configuration, and resolving theme and part names through Resources.
 * Fever data is chosen by the PVE flag and the start part by world type. GetLevelData returns null
 * until InitializeSequence has stored a level.
 */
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
	/// Each difficulty with more than maxPartCountPerTheme parts is replaced by that many distinct
	/// parts drawn at random. Example: 5 parts with a limit of 3 give 3 different parts in random
	/// order.
	/// </summary>
	protected void Truncate(List<SectionDefinition> sections) {
		List<WorldPart> removedParts = null;
		foreach (var section in sections) {
			foreach (var difficulty in section.difficulties) {
				if (difficulty.parts.Length > maxPartCountPerTheme) {
					if (removedParts == null)
						removedParts = new List<WorldPart>();

					removedParts.AddRange(difficulty.parts);
					difficulty.parts = new WorldPart[maxPartCountPerTheme];
					for (int i = 0; i < maxPartCountPerTheme; ++i) {
						int index = Random.Range(0, removedParts.Count);
						difficulty.parts[i] = removedParts[index];
						removedParts.RemoveAt(index);
					}
					// The pool is emptied after each difficulty, so parts never carry over between
					// difficulties.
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
		return worldDatas[GameInitializer.currentRegionIndex];
	}

    public override WorldDataProvider.WorldDefinition GetClassicData()
    {
        return classicWorldDatas[GameInitializer.currentRegionIndex];
    }

	/// <summary>
	/// Loads the level a fixed run plays (the selected region, level and difficulty) or, for the
	/// tutorial, the tutorial level when the inspector gave none.
	/// </summary>
	public override IEnumerator InitializeSequence() {
		if (GameInitializer.currentWorldType == WorldType.Tutorial) {
			if (tutorialData == null || tutorialData.theme == null) {
				// The tutorial uses the inspector's data unless it, or its theme, is missing.
				// Index -1 selects the configuration's tutorial entry.
				tutorialData = LoadLevel(TutorialLevelName, -1);
			}
			currentLevelData = tutorialData;
		} else if (GameInitializer.currentWorldType == WorldType.Fixed) {
			// Same key as the level tables of GameDataLevel: difficulty-region-level, 1-based.
			string key = string.Format("{0}-{1}-{2}", GameInitializer.currentDiffIndex + 1, GameInitializer.currentRegionIndex + 1, GameInitializer.currentSubLvIndex + 1);
			// Example: difficulty 0, region 1, sub-level 2 give the key "1-2-3", loaded from
			// "Levels/1-2-3".
			currentLevelData = LoadLevel(key, NormalLevelIndex());
		}
		if (currentLevelData == null && (GameInitializer.currentWorldType == WorldType.Tutorial || GameInitializer.currentWorldType == WorldType.Fixed)) {
			Logger.Error("No level data for " + GameInitializer.currentWorldType + " region " + GameInitializer.currentRegionIndex + " level " + GameInitializer.currentSubLvIndex + " difficulty " + GameInitializer.currentDiffIndex);
		}
		yield break;
	}

	public const string LevelAssetFolder = "Levels/";
	public const string TutorialLevelName = "tutorial";
	public const string WorldDefinitionsName = "world_definitions";
	public const string ThemeFolder = "Themes/";
	public const string WorldPartFolder = "WorldParts/";

	/// <summary>
	/// A level is its own asset (NativeLevelData at LevelAssetFolder + name, parts and theme
	/// referenced directly) or, when there is none, an entry of world_definitions (SerializedWorldData:
	/// normal[levelIndex] for the selected difficulty, or tutorial for index -1), whose names are those
	/// of its theme (in ThemeFolder) and parts (in WorldPartFolder). The generator gets a copy, as it
	/// replaces the theme with an instance.
	/// </summary>
	protected WorldDataProvider.LevelDefinition LoadLevel(string name, int levelIndex) {
		NativeLevelData levelAsset = Resources.Load<NativeLevelData>(LevelAssetFolder + name);
		// Only the three fields are copied; the arrays and theme are the asset's own references.
		if (levelAsset != null && levelAsset.data != null) {
			return new WorldDataProvider.LevelDefinition {
				theme = levelAsset.data.theme,
				fixedSegments = levelAsset.data.fixedSegments,
				cycleSegments = levelAsset.data.cycleSegments,
			};
		}

		SerializedWorldData worldDefinitions = ConfigurationLoader.Load<SerializedWorldData>(WorldDefinitionsName);
		if (worldDefinitions == null) {
			return null;
		}
		SerializedWorldData.LevelDefinition serializedLevel = null;
		if (levelIndex < 0) {
			serializedLevel = worldDefinitions.tutorial;
		} else if (worldDefinitions.normal != null && levelIndex < worldDefinitions.normal.Length) {
			SerializedWorldData.LevelDefinition[] difficulties = worldDefinitions.normal[levelIndex].difficulties;
			int difficulty = GameInitializer.currentDiffIndex;
			// A difficulty outside the level's list leaves serializedLevel null, so the method
			// returns null.
			if (difficulties != null && difficulty >= 0 && difficulty < difficulties.Length) {
				serializedLevel = difficulties[difficulty];
			}
		}
		if (serializedLevel == null || string.IsNullOrEmpty(serializedLevel.theme)) {
			return null;
		}

		return new WorldDataProvider.LevelDefinition {
			theme = Resources.Load<Theme>(ThemeFolder + serializedLevel.theme),
			fixedSegments = LoadParts(serializedLevel.fixedSegments),
			cycleSegments = LoadParts(serializedLevel.cycleSegments),
		};
	}

	/// <summary>
	/// Position of the selected level in world_definitions' normal list: the regions' levels are
	/// laid back to back, as in the level tables.
	/// </summary>
	protected int NormalLevelIndex() {
		int index = GameInitializer.currentSubLvIndex;
		for (int region = 0; region < GameInitializer.currentRegionIndex; ++region) {
			// Example: with regions of 10 and 12 levels, region 2, sub-level 3 gives 3 + 10 + 12 =
			// 25.
			index += GameDatas.levels.GetRegionLevelCount(region);
		}
		return index;
	}

	protected static WorldPart[] LoadParts(string[] names) {
		List<WorldPart> parts = new List<WorldPart>();
		if (names != null) {
			foreach (string partName in names) {
				WorldPart part = Resources.Load<WorldPart>(WorldPartFolder + partName);
				// Missing parts are logged and skipped, so the array can be shorter than the name
				// list. A null list gives an empty array.
				if (part == null) {
					Logger.Error("World part not found: " + partName);
					continue;
				}
				parts.Add(part);
			}
		}
		return parts.ToArray();
	}
	
	public override WorldDataProvider.FeverDefinitionPart GetFeverData(bool isPVE = true) {
		if(isPVE)
			return feverData.PVEFever;
		else
			return feverData.PVPFever;
	}
	
	public override WorldPart GetStartPart() {
		// Tutorial and fixed runs return null, as do any other world types.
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
