using System.Collections.Generic;

/// <summary>
/// Sign-in and friends of one social network, registered with SocialController under its network.
/// </summary>
public interface ISocialProvider {
	SocialUserInformation.SocialNetworkIdentifier GetSocialNetworkIdentifier();
	bool IsSupported();
	bool IsLoggedIn();
	bool AreFriendsFetched();
	void DoLogin();
	ISocialEntry GetMe();
	ISocialEntry GetEntry(SocialUserInformation uId);
	IEnumerable<ISocialEntry> GetAllEntries();
}
