/// <summary>
/// Leaderboards of one social network, registered with SocialController under its network.
/// </summary>
public interface ILeaderboardProvider {
	SocialUserInformation.SocialNetworkIdentifier GetSocialNetworkIdentifier();
}
