/// <summary>
/// Push notifications of the platform the game runs on.
/// </summary>
public interface NotificationHandler
{
	string DeviceToken { get; }
	bool IsEnabledInGame { get; }
}
