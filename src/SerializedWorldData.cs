using System;
using UnityEngine;
using Ionic.Zlib;

[CreateAssetMenu(fileName = "world_definitions", menuName = "Monsu2/WorldData", order = 0)]
public class SerializedWorldData : ScriptableObject
{
    // Definition objects are serializable objects that define a world.
    //
    // World is the theme that endless game mode will use.
    // Starting with a theme with single part, then goes pre-defined random parts.
    // The parts each have their own probability distributions (stored as parts[]).
    // The sections are repeated with optional transition themes, which might be the original theme.
    //
    // A level is the theme for plain levels. A sequence of parts (the lens) are used,
    // and repeated optionally with a cycle of segments.
    //
    // A fever themes maybe the same for all levels and sessions, so it is defined here.

    [System.Serializable]
    public class PartSet
    {
        // this is used to generate random sequence of parts in a theme

        public string[] parts;
    }

    /// <summary>
    /// Named sets of part names per difficulty, resolved to assets by name.
    /// </summary>
    [System.Serializable]
    public class SectionDefinition
    {
        // a theme pre-gen set of parts that are to be repeated in world generation.
        // may have as many difficulty sets as desired, but generators may indicate max diff level

        public string theme; // not a real theme instance, used to load assets

        public PartSet[] difficulties;

    }

    [System.Serializable]
    public class WorldDefinition
    {
        // describes how parts such be selected to form a world.
        // begins with exactly one starting part
        // Then a set of parts defining a theme for continuing for a while
        // Then a sequence of random parts from multiple themes, these are mixed according to their distributions
        // This cycle may end or repeat

        public string startingPart;

        /// <summary>
        /// Fixed sections play in order once; random and transition sections then alternate.
        /// </summary>
        public SectionDefinition[] fixedSections;
        public SectionDefinition[] randomSections;
        public SectionDefinition[] transitionSections;
    }

    [System.Serializable]
    public class LevelDefinition
    {
        /// <summary>
        /// Theme and segments are names; fixed segments play once, cycle segments repeat.
        /// </summary>
        public string theme; // not a real theme instance, used to load asset
        public string[] fixedSegments;
        public string[] cycleSegments;
    }

    [System.Serializable]
    public class LevelDefinitionSet
    {
        // multiple level difficulty sets defined here

        public LevelDefinition[] difficulties;
    }

    [System.Serializable]
    public class FeverDefinitionPart
    {
        public string theme;
        public string[] parts;
    }

    [System.Serializable]
    public class FeverDefinition
    {
        // two fever modes, pve and pvp

        public FeverDefinitionPart PVEFever;
        public FeverDefinitionPart PVPFever;
    }

    /// <summary>
    /// One world definition per region for each mode.
    /// </summary>
    public WorldDefinition[] endless;
    public WorldDefinition[] classic;
    public WorldDefinition[] match;    

    public LevelDefinitionSet[] normal;
    public LevelDefinition tutorial;

    public FeverDefinition fever;
}
