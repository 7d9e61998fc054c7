/*
 * Holds per-character data and skills, and gives static lookup over a CharacterDefinitionList
 * asset that is loaded once, when CharacterDefinitions is first used.
 */
using UnityEngine;

[System.Serializable]
public class CharacterDefinition
{
    [System.Serializable]
    public class Skill
    {
        public string nameId;
        public string spriteName;
        public int unlockGrade;
        public string effectId;
        public string introduceId;
        public float[] values;

        /// <summary>
        /// A skill is locked while the grade is below unlockGrade; e.g. grade 2 with unlockGrade 3
        /// is locked, and grade 3 is not.
        /// </summary>
        public bool IsLocked (int currentGrade)
        {
            return (currentGrade < unlockGrade);
        }

        /// <summary>
        /// Returns the last entry as the maximum; an empty array throws.
        /// </summary>
        public float GetMaxValue ()
        {
            return values[values.Length - 1];
        }
    }

    public string name;
    public string nameId;
    public int id;
    public int maxGrade;
    public int initialGrade;
    public string prefabName;
    public Skill[] skills;
}

public static class CharacterDefinitions
{
    static CharacterDefinitionList list;

    static CharacterDefinitions ()
    {
        list = ConfigurationLoader.Load<CharacterDefinitionList>("chars_definitions");
    }

    public static CharacterDefinition[] CharacterDefinitionsList
    {
        get
        {
            return list.definitions;
        }
    }

    /// <summary>
    /// Linear search that returns the first definition whose id matches, or null when none does.
    /// </summary>
    public static CharacterDefinition GetCharacterDefinition (int id)
    {
        CharacterDefinition[] chars = list.definitions;
        for (int i = 0; i < chars.Length; i ++)
        {
            if (chars[i].id == id)
            {
                return chars[i];
            }
        }
        return null;
    }
}
