/*
 * Keeps the avatar catalogue loaded from the "avatar_definition_list" configuration, the avatar
 * ids the player owns, and the avatar chosen for each slot. Ids enter the owned list only through
 * AddAvatar, which checks the catalogue. ActiveAvatar accepts only owned ids.
 */
using System;
using System.Collections.Generic;

public class AvatarManager
{
    protected Dictionary<string, AvatarDefinition> avatarDefinitions;

    protected List<string> ownedAvatars;

    public Dictionary<AvatarSlot, string> activedAvatars
    {
        get;
        protected set;
    }

    public AvatarManager()
    {
        this.ownedAvatars = new List<string>();
        this.activedAvatars = new Dictionary<AvatarSlot, string>();
        this.avatarDefinitions = new Dictionary<string, AvatarDefinition>();
        AvatarDefinitionList avatarDefinitionList = ConfigurationLoader.Load<AvatarDefinitionList>("avatar_definition_list");
        foreach (AvatarDefinition avatar in avatarDefinitionList.avatars)
        {
            // Because this is an indexer assignment, a repeated id keeps the last definition
            // instead of throwing.
            this.avatarDefinitions[avatar.id] = avatar;
        }
    }

    public void ActiveAvatar(string id)
    {
        // Unowned ids are ignored. An owned id replaces whatever avatar was active in its slot.
        if (!this.ownedAvatars.Contains(id))
        {
            return;
        }
        AvatarDefinition definition = this.avatarDefinitions[id];
        this.activedAvatars[definition.slot] = id;
    }

    public void AddAvatar(string id)
    {
        if (!this.avatarDefinitions.ContainsKey(id))
        {
            Logger.Warning("no avatar id:" + id);
            return;
        }
        if (!this.ownedAvatars.Contains(id))
        {
            this.ownedAvatars.Add(id);
        }
    }

    /// <summary>
    /// Only ownership is cleared; activedAvatars keeps its entries.
    /// </summary>
    public void ClearAvatars()
    {
        this.ownedAvatars.Clear();
    }

    /// <summary>
    /// Sets the slot of the given id's definition to an empty string and keeps the key. This
    /// happens whether or not that id is the one active there. Unknown ids are ignored.
    /// </summary>
    public void DeactiveAvatar(string id)
    {
        AvatarDefinition avatarDefinition;
        if (!this.avatarDefinitions.TryGetValue(id, out avatarDefinition))
        {
            return;
        }
        this.activedAvatars[avatarDefinition.slot] = string.Empty;
    }

    public AvatarDefinition GetDefinition(string id)
    {
        AvatarDefinition avatarDefinition;
        return this.avatarDefinitions.TryGetValue(id, out avatarDefinition) ? avatarDefinition : null;
    }
}
