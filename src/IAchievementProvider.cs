/// <summary>
/// Achievements of one social network, registered with SocialController under its network.
/// </summary>
public interface IAchievementProvider {
	SocialUserInformation.SocialNetworkIdentifier GetSocialNetworkIdentifier();
}
