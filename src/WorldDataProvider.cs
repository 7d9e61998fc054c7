using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Source of the parts and themes the world generators chain together: the endless, classic and
/// match worlds, the level of a fixed run, the fever parts and the part an endless run starts with.
/// InitializeSequence runs once before the generator starts.
/// </summary>
public abstract class WorldDataProvider : MonoBehaviour
{
    /// <summary>
    /// Parts of one difficulty of a section; the generator deals them in a shuffled order.
    /// </summary>
    [System.Serializable]
    public class PartSet
    {
        public WorldPart[] parts;
    }

    /// <summary>
    /// A theme and its part sets, one per difficulty, easiest first.
    /// </summary>
    [System.Serializable]
    public class SectionDefinition
    {
        public Theme theme;
        public PartSet[] difficulties;
    }

    /// <summary>
    /// An endless world: one starting part, fixed sections in order, then random and transition
    /// sections alternating.
    /// </summary>
    [System.Serializable]
    public class WorldDefinition
    {
        public WorldPart startingPart;
        public List<SectionDefinition> fixedSections;
        public List<SectionDefinition> randomSections;
        public List<SectionDefinition> transitionSections;
    }

    /// <summary>
    /// A level: its theme, the segments played once, then the segments repeated.
    /// </summary>
    [System.Serializable]
    public class LevelDefinition
    {
        public Theme theme;
        public WorldPart[] fixedSegments;
        public WorldPart[] cycleSegments;
    }

    /// <summary>
    /// The theme and parts of a fever section.
    /// </summary>
    [System.Serializable]
    public class FeverDefinitionPart
    {
        public Theme theme;
        public WorldPart[] feverParts;
    }

    /// <summary>
    /// Fever sections for levels (PVE) and for endless and arena runs (PVP).
    /// </summary>
    [System.Serializable]
    public class FeverDefinition
    {
        public FeverDefinitionPart PVEFever;
        public FeverDefinitionPart PVPFever;
    }

    /// <summary>
    /// Most parts a difficulty keeps when a provider truncates its sections.
    /// </summary>
    public int maxPartCountPerTheme = 10;

    public abstract IEnumerator InitializeSequence();

    public abstract LevelDefinition GetLevelData();

    public abstract WorldDefinition GetWorldData();

    public abstract WorldDefinition GetClassicData();

    public abstract WorldDefinition GetMatchData();

    public abstract FeverDefinitionPart GetFeverData(bool isPVE = true);

    public abstract WorldPart GetStartPart();
}
