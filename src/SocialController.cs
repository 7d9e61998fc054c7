/*
 * Social providers are registered by network and queried for the local user, friend lists and
 * login state. PopulateWeldarixIds gathers friend entries from every provider and sends the
 * untranslated ones to the server. GotWeldarixIds then fills both id maps and runs the caller's
 * callback. Friend lookups by Weldarix id read the reverse map and then ask the owning provider
 * for the entry. Those lookups only succeed after a translation reply has arrived, apart from the
 * local user, who is resolved from GameController's UserID.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Registry of per-network social, leaderboard and achievement providers, plus a two-way map
/// between SocialUserInformation and Weldarix ids. Each network holds at most one provider of each
/// kind. A duplicate add is logged and ignored, so the first one stays.
/// </summary>
public class SocialController {
	/// <summary>
	/// Login, local user, friend fetching and entry lookups all use this map. The achievement and
	/// leaderboard maps are separate, so a network can have those providers without having a social
	/// provider.
	/// </summary>
	private readonly Dictionary<SocialUserInformation.SocialNetworkIdentifier, ISocialProvider> socialNetworkProviders = new Dictionary<SocialUserInformation.SocialNetworkIdentifier, ISocialProvider>();
	private readonly Dictionary<SocialUserInformation.SocialNetworkIdentifier, ILeaderboardProvider> leaderboardProviders = new Dictionary<SocialUserInformation.SocialNetworkIdentifier, ILeaderboardProvider>();
	private readonly Dictionary<SocialUserInformation.SocialNetworkIdentifier, IAchievementProvider> achievementProviders = new Dictionary<SocialUserInformation.SocialNetworkIdentifier, IAchievementProvider>();
	/// <summary>
	/// This map and the one below are filled only by GotWeldarixIds. Each keeps the first value it
	/// received for a key, and each does so independently of the other.
	/// </summary>
	private readonly Dictionary<string, SocialUserInformation> socialUserByWeldarixId = new Dictionary<string, SocialUserInformation>();
	private readonly Dictionary<SocialUserInformation, string> weldarixIdBySocialUserId = new Dictionary<SocialUserInformation, string>();
	
	/// <summary>
	/// A missing network is logged and yields null rather than throwing.
	/// </summary>
	public ISocialProvider GetProvider(SocialUserInformation.SocialNetworkIdentifier providerID) {
		if(socialNetworkProviders.ContainsKey(providerID)) {
			return socialNetworkProviders[providerID];
		} else {
			Logger.Error("Provider " + providerID + " not found in socialNetworkProviders");
			return null;
		}
	}
	/// <summary>
	/// Both failures return null. A missing network is logged by GetProvider, and a provider that
	/// is not a T is logged here.
	/// </summary>
	public T GetProvider<T>(SocialUserInformation.SocialNetworkIdentifier providerID) where T: class, ISocialProvider {
		ISocialProvider socialProvider = GetProvider(providerID);

		if(socialProvider == null) {
			return null;
		}

		T result = socialProvider as T;

		if(result == null) {
			Logger.Error("failed to cast provider " + providerID + " to type " + typeof(T));
		}

		return result;
	}
	
	/// <summary>
	/// This returns the dictionary's live Values view, so providers added later show up through it.
	/// </summary>
	public IEnumerable<ISocialProvider> GetAllProviders() {
		if(socialNetworkProviders != null) {
			return socialNetworkProviders.Values;
		} else {
			Logger.Error("Social provider dictionary is null!");
			return null;
		}
	}
	
	/// <summary>
	/// The key is the identifier that the provider reports about itself.
	/// </summary>
	public void AddProvider(ISocialProvider provider) {
		if(socialNetworkProviders.ContainsKey(provider.GetSocialNetworkIdentifier())) {
			Logger.Error("Tried to add duplicate provider for network " + provider.GetSocialNetworkIdentifier());
		} else {
			socialNetworkProviders.Add(provider.GetSocialNetworkIdentifier(), provider);
			Logger.Log("Added provider " + provider.GetSocialNetworkIdentifier().ToString() + " to controller");
		}
	}

	public void AddAchievementProviders(IAchievementProvider provider) {
		if(achievementProviders.ContainsKey(provider.GetSocialNetworkIdentifier())) {
			Logger.Error("Tried to add duplicate achievement provider: " + provider.GetSocialNetworkIdentifier());
			return;
		}

		achievementProviders.Add(provider.GetSocialNetworkIdentifier(), provider);
		Logger.Log("Added achievement provider: " + provider.GetSocialNetworkIdentifier());
	}

	/// <summary>
	/// This returns a fresh list, so callers can change it without touching the registry. Its order
	/// follows dictionary enumeration.
	/// </summary>
	public List<IAchievementProvider> GetAchievementProviders() {
		List<IAchievementProvider> achievementProvidersList = new List<IAchievementProvider>();
		foreach(KeyValuePair<SocialUserInformation.SocialNetworkIdentifier, IAchievementProvider> entry in achievementProviders) {
			achievementProvidersList.Add(entry.Value);
		}

		return achievementProvidersList;
	}

	public void AddLeaderboardProvider(ILeaderboardProvider provider) {
		if(leaderboardProviders.ContainsKey(provider.GetSocialNetworkIdentifier())) {
			Logger.Error("Tried to add duplicate leaderboard provider: " + provider.GetSocialNetworkIdentifier());
			return;
		}

		leaderboardProviders.Add(provider.GetSocialNetworkIdentifier(), provider);
		Logger.Log("Added leaderboard provider: " + provider.GetSocialNetworkIdentifier());
	}

	public List<ILeaderboardProvider> GetLeaderboardProviders() {
		List<ILeaderboardProvider> leaderboards = new List<ILeaderboardProvider>();
		foreach(KeyValuePair<SocialUserInformation.SocialNetworkIdentifier, ILeaderboardProvider> entry in leaderboardProviders) {
			leaderboards.Add(entry.Value);
		}

		return leaderboards;
	}
	
	//are we loged in to network
	public bool IsSocialProviderLoggedIn(SocialUserInformation.SocialNetworkIdentifier providerId) {
		// An unregistered network counts as logged out, without the error that GetProvider would
		// log.
		if(!socialNetworkProviders.ContainsKey(providerId)) {
			return false;
		}

		return socialNetworkProviders[providerId].IsLoggedIn();
	}
	
	/// <summary>
	/// Only providers that are supported and logged in can hold this up. With no providers
	/// registered the answer is false, but if every provider is skipped it is true.
	/// </summary>
	public bool HaveAllFriendsBeenFetched() {
		if(socialNetworkProviders.Count <= 0) {
			Logger.Error("No social network providers found");
			return false;
		}
		
		foreach(KeyValuePair<SocialUserInformation.SocialNetworkIdentifier, ISocialProvider> entry in socialNetworkProviders) {
			if(entry.Value.IsSupported() && entry.Value.IsLoggedIn() && !entry.Value.AreFriendsFetched()) {
				return false;
			}
		}
		
		return true;
	}
	
	public void LogInToProvider(SocialUserInformation.SocialNetworkIdentifier socialNetwork) {
		if(socialNetworkProviders.Count <= 0) {
			Logger.Error("No social network providers found");
			return;
		}
		
		// Login is only requested here; its outcome arrives through the provider, not through this
		// method.
		ISocialProvider provider = GetProvider(socialNetwork);
		if(provider != null) {
			provider.DoLogin();
		}
	}
	//get entry from specific network by user id
	public ISocialEntry GetFriend(SocialUserInformation userId) {
		// A null user or an unregistered network is logged and yields null; otherwise the provider
		// that owns the user's network answers.
		if(userId == null) {
			Logger.Error("tried to get user with null SocialUserInformation");
			return null;
		}
		
		if(!socialNetworkProviders.ContainsKey(userId.NetworkId)) {
			Logger.Error("No social network found for user " + userId.UserID);
			return null;
		}
		return socialNetworkProviders[userId.NetworkId].GetEntry(userId);
	}

	/// <summary>
	/// The translated map is tried first. On a miss, a user equal by value to that network's own
	/// local user maps to GameController's UserID as a string. Example: the local Game Center user
	/// with no entry in the map still resolves to the game's own id.
	/// </summary>
	public string GetWeldarixIDByUserInformation(SocialUserInformation userInformation) {
		if(userInformation == null) {
			return null;
		}

		string weldarixId;
		weldarixIdBySocialUserId.TryGetValue(userInformation, out weldarixId);
		if(weldarixId == null) {
			ISocialProvider provider = GetProviderWithUserInfo(userInformation);

			if(provider != null && provider.GetMe() != null && provider.GetMe().UserInformation == userInformation) {
				weldarixId = GameController.Instance.UserID.ToString();
			}
		}

		if(weldarixId == null) {
			Logger.Error("Weldarix id not found by user id: " + userInformation.UserID + " from weldarix ids");
		}

		return weldarixId;
	}

	public SocialUserInformation GetSocialUserInformationByWeldarixId(string weldarixID) {
		// A null id returns null without logging.
		if(weldarixID == null) {
			return null;
		}

		SocialUserInformation userInformation;
		socialUserByWeldarixId.TryGetValue(weldarixID, out userInformation);
		//optimization to get local users social entry (no need to ask user id weldarix id from server as we know it)
		if(userInformation == null) {
			// The local user is resolved without a server translation because its Weldarix id is
			// already known.
			if(weldarixID == GameController.Instance.UserID.ToString() && GetMe() != null) {
				// GetMe picks a network by its priority order, so the local user's information
				// comes from whichever network wins there. That may not be the network the id was
				// translated on.
				userInformation = GetMe().UserInformation;
			}
		}

		if(userInformation == null) {
			Logger.Error("User id not found by weldarix id: " + weldarixID + " form user ids");
		}

		return userInformation;
	}

	/// <summary>
	/// A miss in the first step passes null to GetFriend, so one unknown id logs two errors and
	/// then the not-found message.
	/// </summary>
	public ISocialEntry GetFriendByWeldarixId(string id) {
		SocialUserInformation userId = GetSocialUserInformationByWeldarixId(id);

		ISocialEntry entry = GetFriend(userId);
		if(entry != null) {
			Logger.Log("Found user " + entry.Name + " with Weldarix id " + id + ".");
			return entry;
		}
		Logger.Log("No user found for Weldarix id " + id + ".");
		return null;
	}

	/// <summary>
	/// Google Play wins over Game Center. Game Center is asked only when Google Play gives no
	/// entry, and the other logged-in networks (WeChat, Facebook) only when neither gives one.
	/// </summary>
	public ISocialEntry GetMe() {
		ISocialEntry entry = null;

		if(IsSocialProviderLoggedIn(SocialUserInformation.SocialNetworkIdentifier.GOOGLEPLAY)) {
			Logger.Log("Getting local user from facebook handler");
			entry = socialNetworkProviders[SocialUserInformation.SocialNetworkIdentifier.GOOGLEPLAY].GetMe();
		}

		if(IsSocialProviderLoggedIn(SocialUserInformation.SocialNetworkIdentifier.GAMECENTER) && entry == null) {
			Logger.Log("Getting local user from gamecenter handler");
			entry = socialNetworkProviders[SocialUserInformation.SocialNetworkIdentifier.GAMECENTER].GetMe();
		}

		// The loop only fills entry while it is still null, so the first logged-in provider in
		// dictionary order wins. A logged-in Google Play or Game Center provider that returned
		// null above is asked again here.
		foreach(ISocialProvider provider in socialNetworkProviders.Values) {
			if(entry == null && provider.IsLoggedIn()) {
				entry = provider.GetMe();
			}
		}

		if(entry == null) {
			Logger.Error("Cannot find local user entry because user has not logged in to any social networks");
		}

		return entry;
	}
	
	/// <summary>
	/// Providers that return null entries are logged and skipped. With no providers, an empty list
	/// is returned after the error is logged.
	/// </summary>
	public List<ISocialEntry> GetAllFriendEntries() {
		List<ISocialEntry> friends = new List<ISocialEntry>();
		
		if(socialNetworkProviders.Count <= 0) {
			Logger.Error("No social network providers found");
		}

		foreach(KeyValuePair<SocialUserInformation.SocialNetworkIdentifier, ISocialProvider> providerPair in socialNetworkProviders) {
			IEnumerable<ISocialEntry> networkFriends = providerPair.Value.GetAllEntries();
			if(networkFriends == null) {
				Logger.Error("No entries found in social network provider" + providerPair.Value.GetSocialNetworkIdentifier().ToString());
				continue;
			}
			friends.AddRange(networkFriends);
		}

		return friends;
	}
	
	/// <summary>
	/// The whole friend list is rebuilt on every call just to count it.
	/// </summary>
	public int GetEntryCount() {
		return GetAllFriendEntries().Count;
	}

	/// <summary>
	/// Only entries not yet translated are sent to the server, and callback runs from GotWeldarixIds
	/// once the reply arrives. The request goes out even when the list is empty.
	/// </summary>
	public void PopulateWeldarixIds(Action callback) {
		List<ISocialEntry> entries = GetAllFriendEntries();
		List<SocialUserInformation> userIds = new List<SocialUserInformation>();
		foreach(ISocialEntry entry in entries) {
			// Entries already in the map are skipped. The check uses SocialUserInformation value
			// equality, so a new instance with the same network and user id counts as translated.
			if(weldarixIdBySocialUserId.ContainsKey(entry.UserInformation)) {
				Logger.Log(entry.ToString() + " already translated to weldarixId");
				continue;
			}
			userIds.Add(entry.UserInformation);
		}

		// GotWeldarixIds is handed over as the reply handler, together with the caller's callback.
		GameController.Instance.ServerHandler.TranslateSocialNetworkIdToWeldarixId(userIds, GotWeldarixIds, callback);
	}

	private ISocialProvider GetProviderWithUserInfo(SocialUserInformation info) {
		if(info == null) {
			return null;
		}
		return GetProvider(info.NetworkId);
	}

	/// <summary>
	/// A null reply skips the merge, but the callback still runs.
	/// </summary>
	private void GotWeldarixIds(Dictionary<string, SocialUserInformation> dictionary, Action callback) {
		if(dictionary != null) {
			foreach(KeyValuePair<string, SocialUserInformation> entry in dictionary) {

				// The two duplicate checks are separate. Example: if a Weldarix id is already
				// present but its social user is new, only the reverse map gains an entry.
				if(!socialUserByWeldarixId.ContainsKey(entry.Key)) {
					socialUserByWeldarixId.Add(entry.Key, entry.Value);
				} else {
					Logger.Log("Tried to add duplicate user id to social user id to weldarix id dictionary");
				}

				if(!weldarixIdBySocialUserId.ContainsKey(entry.Value)) {
					weldarixIdBySocialUserId.Add(entry.Value, entry.Key);
				} else {
					Logger.Log("Tried to add duplicate weldarix id to weldarix id to social user id dictionary");
				}
			}
		}

		callback();
	}

	/// <summary>
	/// Keeps only Weldarix ids whose social entry a provider can still return. Ids without a live
	/// entry are dropped.
	/// </summary>
	public List<SocialUserInformation> GetAllUniqueFriends() {
		List<string> weldarixIds = GetAllFriendsWeldarixIds();
		List<SocialUserInformation> friendUserIds = new List<SocialUserInformation>();

		// Every id goes through GetFriendByWeldarixId, so an id whose entry is gone logs its
		// misses before it is dropped.
		foreach(string weldarixId in weldarixIds) {
			var entry = GetFriendByWeldarixId(weldarixId);
			if(entry != null && entry.UserInformation != null) {
				friendUserIds.Add(entry.UserInformation);
			}
		}

		return friendUserIds;
	}

	/// <summary>
	/// The keys are copied into a new list, so later translations do not change a list that has
	/// already been returned.
	/// </summary>
	public List<String> GetAllFriendsWeldarixIds() {
		if(socialUserByWeldarixId == null) {
			Logger.Error("Weldarix id dictionary is empty");
			return null;
		}

		List<string> ids = new List<string>();
		foreach(KeyValuePair<string, SocialUserInformation> pair in socialUserByWeldarixId) {
			ids.Add(pair.Key);
		}

		return ids;
	}
}
