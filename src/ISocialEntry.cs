/// <summary>
/// One person on a social network, as a provider returns it.
/// </summary>
public interface ISocialEntry {
	string Name { get; }
	SocialUserInformation UserInformation { get; }
}
