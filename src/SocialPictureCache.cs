/*
 * Holds one texture per social user and destroys every texture it drops, whether by replacement,
 * removal or a full clear. CleanupCache only empties the cache once the count reaches the limit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialPictureCache {
	protected const int CountToClearPicturesOnCleanup = 200;

	private readonly Dictionary<SocialUserInformation, Texture2D> picturesLoadedToCache = new Dictionary<SocialUserInformation, Texture2D>();

	public void LoadPictureToCache(SocialUserInformation id, Texture2D pic) {
		Logger.Log("Loading picture to cache for user: " + id.UserID + " " + id.NetworkId);

		// Any earlier texture for this user is destroyed before the new one is stored, so
		// replacing a picture frees the old one.
		RemoveEntryFromCache(id);

		picturesLoadedToCache[id] = pic;
	}

	public Texture2D GetPicFromCacheByID(SocialUserInformation id) {
		return picturesLoadedToCache.ContainsKey(id) ? picturesLoadedToCache[id] : null;
	}

	public bool EntryIsFoundInCache(ISocialEntry entry) {
		return picturesLoadedToCache.ContainsKey(entry.UserInformation);
	}

	public void ClearCache() {
		foreach(KeyValuePair<SocialUserInformation, Texture2D> entry in picturesLoadedToCache) {
			Object.Destroy(entry.Value);
		}

		picturesLoadedToCache.Clear();
	}

	public void CleanupCache() {
		// Example: at 199 pictures nothing happens; at 200 every texture is destroyed and the
		// cache is empty.
		if(picturesLoadedToCache.Count >= CountToClearPicturesOnCleanup) {
			ClearCache();
		}
	}

	public void RemoveEntryFromCache(SocialUserInformation id) {
		if(!picturesLoadedToCache.ContainsKey(id)) {
			return;
		}

		Object.Destroy(picturesLoadedToCache[id]);
		picturesLoadedToCache.Remove(id);
	}
}
