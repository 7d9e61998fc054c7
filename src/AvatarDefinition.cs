/*
 * Serializable data row that pairs an avatar id and slot with a prefab id.
 */
using UnityEngine;

[System.Serializable]
public class AvatarDefinition
{
    public string id;
    public AvatarSlot slot;
    public string prefabId;
}
