/*
 * Satisfies the notification handler interface with no effect: it reports no device token and
 * notifications as disabled, and its calls return at once.
 */
using UnityEngine;

/// <summary>
/// Notification handler that does nothing.
/// </summary>
public class NotificationHandler_Dummy : SceneSingleton<NotificationHandler_Dummy>, NotificationHandler
{
	#region NotificationHandler

	public string DeviceToken { get { return null; } }
	public bool IsEnabledInGame { get{ return false; } }

	#endregion

	protected override void Awake() {
		base.Awake();
		// The object is kept across scene loads so the single instance survives them.
		DontDestroyOnLoad(gameObject);
	}

	public void Init() { }
	public void EnableRemoteNotifications() { }
	public void DisableAllNotifications() { }
}
