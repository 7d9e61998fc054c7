/*
 * Serializable, non-generic DataTable of AvatarDefinition rows that can be used as an asset field.
 */
using ObtaRa;
using UnityEngine;

[System.Serializable]
    public class AvatarDefinitionTable : DataTable<AvatarDefinition>
    {
    }
