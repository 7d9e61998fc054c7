/*
 * Builds an endless run out of sections. Pregenerate makes one inactive instance of each section
 * theme and registers each distinct part once. GetNextPart then hands out parts of the current
 * section's difficulty in a shuffled order. UseNextSection moves through the fixed sections, then
 * alternates random and transition sections. currentSection is filled lazily by
 * EnsureCurrentSection, so after UseNextSection clears it, the next GetNextPart or GetCurrentTheme
 * call picks a new section. Difficulty rises one step per sectionsPerDifficulty counted section
 * changes, capped by each section's difficulty count. In fever the section stays put and
 * transition themes are hidden.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EndlessWorldGenerator : WorldGenerator {
	protected const int sectionsPerDifficulty = 5;

	private WorldDataProvider.SectionDefinition currentSection;
	protected int currentSectionIndex;
	protected int nextIndexOfIndices;

	protected int currentDifficultyIndex;
	protected int currentDifficultyMax;

	/// <summary>
	/// Starts at 1 rather than 0, so the step happens on the fifth counted change, when the value
	/// reaches 6.
	/// </summary>
	protected int pastSectionsInThisDifficulty = 1;

	protected bool inFever;
	/// <summary>
	/// A shuffled permutation of the part positions in the current difficulty. nextIndexOfIndices
	/// walks through it cyclically.
	/// </summary>
	protected List<int> indicesList = new List<int>();
	/// <summary>
	/// Theme instances created for transition sections, which deactiveThemes hides when fever
	/// starts.
	/// </summary>
	protected List<Theme> forceDeactiveThemes=new List<Theme>();

	protected override bool isPVE
	{
		get { return false; }
	}

	protected virtual WorldDataProvider.WorldDefinition GetWorldData() {
		return dataProvider.GetWorldData();
	}

	protected override void Pregenerate() {
		HashSet<string> alreadyGenerated = new HashSet<string>();
		Dictionary<string, int> neededObjects = new Dictionary<string, int>();
		// Maps a theme asset's name to its single instance, so sections that share a theme also
		// share one instance.
		Dictionary<String,Theme> themeInstances=new Dictionary<string, Theme>();
		
		WorldDataProvider.WorldDefinition worldData = GetWorldData();
		
		// The starting part is optional; when present, its name is recorded so later sections do
		// not register it again.
		if (worldData.startingPart != null) {
			PregeneratePart(worldData.startingPart, neededObjects);
			alreadyGenerated.Add(worldData.startingPart.name);
		}
		
		this.PregenerateSections(worldData.fixedSections, alreadyGenerated, neededObjects,themeInstances);
		this.PregenerateSections(worldData.randomSections, alreadyGenerated, neededObjects,themeInstances);
        this.PregenerateSections(worldData.transitionSections, alreadyGenerated, neededObjects,themeInstances, true);
		// The fever theme instance is made active only in PVE; isPVE is false here, so the
		// instance stays hidden.
		WorldDataProvider.FeverDefinitionPart feverData = dataProvider.GetFeverData(isPVE);
		PregeneratePartSet(feverData, alreadyGenerated, neededObjects);		
		
		PregenerateNeededObjects(neededObjects);

		// EnsureCurrentSection overwrites this index with min(currentDifficultyMax, last
		// difficulty) each time it loads a section.
		currentDifficultyIndex = GameInitializer.currentDiffIndex;
    }

	protected void PregenerateSections(List<WorldDataProvider.SectionDefinition> sections, HashSet<string> alreadyGenerated, Dictionary<string, int> neededObjects, Dictionary<String,Theme> themeInstances,bool forceDeactive=false) {
		foreach (WorldDataProvider.SectionDefinition section in sections) { // hack: might not support same theme as random theme and fixed theme
			if(themeInstances.ContainsKey(section.theme.name)){
			    section.theme= themeInstances[section.theme.name];
			}else{
				var theme = UnityEngine.Object.Instantiate(section.theme);
				theme.gameObject.SetActive(false);
				themeInstances.Add(section.theme.name,theme);
				section.theme=theme;
				// A theme is recorded only when a transition section creates its instance. A
				// transition theme that a fixed or random section instantiated first is not
				// recorded.
				if(forceDeactive)
				    forceDeactiveThemes.Add(theme);
			}
			foreach (var parts in section.difficulties) {
				foreach (var part in parts.parts) {
					// Parts are deduplicated by name across all sections and difficulties, so a
					// shared part adds its needed objects only once.
					if (!alreadyGenerated.Contains(part.name)) {					
						PregeneratePart(part, neededObjects);
						alreadyGenerated.Add(part.name);
					}	
				}
			}
		}	
	}
	
	protected void  PregeneratePartSet(WorldDataProvider.FeverDefinitionPart feverData, HashSet<string> alreadyGenerated, Dictionary<string, int> neededObjects) {
		feverData.theme = UnityEngine.Object.Instantiate(feverData.theme);
		feverData.theme.gameObject.SetActive(isPVE);
		foreach (var part in feverData.feverParts) {
			if (!alreadyGenerated.Contains(part.name)) {
				PregeneratePart(part, neededObjects);
				alreadyGenerated.Add(part.name);
			}
		}
	}
	
	protected override WorldPart GetNextPart() {
		EnsureCurrentSection();

		WorldPart[] parts = currentSection.difficulties[currentDifficultyIndex].parts;

		// The permutation is rebuilt only when the part count changes. A new section whose current
		// difficulty has the same count reuses the old order, restarting from its first entry.
		if (indicesList.Count != parts.Length)
            GenerateIndices(parts.Length);

		// Example: 3 parts shuffled to [2,0,1] yield 2, 0, 1, 2, 0 and so on, with no reshuffle
		// between rounds.
		int nextIndex = indicesList[nextIndexOfIndices % indicesList.Count];
		nextIndexOfIndices++;

		return ObjectPool.Get<WorldPart>(parts[nextIndex]);
	}
	
	protected override Theme GetCurrentTheme() {
		EnsureCurrentSection();
		return currentSection.theme;
	}

	protected void EnsureCurrentSection() {
		if (currentSection == null) {
			currentSection = GetCurrentWorldSection();
			// Example: with currentDifficultyMax 3 and a section defining 2 difficulties, the
			// index is clamped to 1.
			currentDifficultyIndex = Mathf.Min(currentDifficultyMax, currentSection.difficulties.Length - 1);
		}
	}

	protected WorldDataProvider.SectionDefinition GetCurrentWorldSection() {
		WorldDataProvider.WorldDefinition worldData = GetWorldData();
		if (currentSectionIndex >= 0) {
            // Example with 2 fixed sections: indices 0 and 1 are fixed, 2 is random, 3 is
            // transition, 4 is random. Each random pick happens when the section is loaded.
            int sectionIndexRelativeInSeries = currentSectionIndex - worldData.fixedSections.Count;
            if (sectionIndexRelativeInSeries < 0) {
                return worldData.fixedSections[currentSectionIndex];
            } else if (sectionIndexRelativeInSeries % 2 == 0) {
                return UtilityFunctions.GetRandomEntryFromList(worldData.randomSections);
            } else {
                return UtilityFunctions.GetRandomEntryFromList(worldData.transitionSections);
            }
        } else {
			DebugUtil.Error("currentSectionIndex out of range");
			return null;
        }
	}

	protected void GenerateIndices(int count) {
        nextIndexOfIndices = 0;
        indicesList.Clear();
        for (int i = 0; i < count; i++) {
            indicesList.Add(i);
        }
        UtilityFunctions.Shuffle(indicesList);
    }
	
	protected override void UseNextSection(bool needSpeedUp) {
		// During fever the section does not advance; only the theme-change distance is reset and
		// theme changes are re-enabled.
		if (inFever) {
			SceneSingletonRequireExisting<IngameController>.Instance.ResetRunningDistanceForThemeChange();
			SceneSingletonRequireExisting<IngameController>.Instance.DisableThemeChangeAndSpeedup = false;
			return;
		}

		// currentSection is cleared before GetCurrentTheme is called, so that call loads the
		// section at the new index.
		currentSection = null;
		nextIndexOfIndices = 0;
		++currentSectionIndex;

		SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(GetCurrentTheme(), needSpeedUp);

		// Section changes of the normal, sped-up flow count toward the difficulty step; a skip
		// ahead by UseNextRandomSection does not.
		if (needSpeedUp)
			++pastSectionsInThisDifficulty;
		
		// Example: the count starts at 1, and after five sped-up changes it reaches 6. The maximum
		// then rises, the count resets to 1, and the new index is clamped to the section loaded
		// just above.
		if (pastSectionsInThisDifficulty > sectionsPerDifficulty) {
			++currentDifficultyMax;
			Logger.Log("difficulty" + currentDifficultyMax.ToString());
			currentDifficultyIndex = Mathf.Min(currentDifficultyMax, currentSection.difficulties.Length - 1);
			pastSectionsInThisDifficulty = 1;
		}
	}
	
	protected override void TransitionToFeverTheme() {
		WorldDataProvider.FeverDefinitionPart feverData = dataProvider.GetFeverData(isPVE);
		SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(feverData.theme, false);
		inFever = true;

		// Each recorded transition theme that is currently active in the hierarchy is deactivated.
		deactiveThemes();
	}

	protected void deactiveThemes(){
		if(forceDeactiveThemes!=null&&forceDeactiveThemes.Count>0){
			foreach(Theme theme in forceDeactiveThemes){
				if(theme.gameObject.activeInHierarchy)
					theme.Deactivate(true);
			}
		}
	}

	protected override void TransitionFromFeverTheme() {
		// If UseNextSection ran during fever, it did not clear the section, so the pre-fever
		// section's theme returns.
		SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(GetCurrentTheme(), false);
		inFever = false;
	}

	/// <summary>
	/// Acts only while the current index is a transition slot (an odd offset past the fixed
	/// sections). It then skips to the following random section without counting toward the
	/// difficulty step.
	/// </summary>
	public void UseNextRandomSection()
	{
		WorldDataProvider.WorldDefinition worldData = GetWorldData();
		
		if (currentSectionIndex >= 0) {
			int sectionIndexRelativeInSeries = currentSectionIndex - worldData.fixedSections.Count;
			if (sectionIndexRelativeInSeries < 0 || sectionIndexRelativeInSeries % 2 == 0) {
				return;
			} else {
				UseNextSection(false);
			}
		}
	}
}
