/// <summary>
/// The pieces of background music a sound manager can play; BGMPathDefinition links each to its FMOD event.
/// </summary>
public enum BGMType {
	Mainmenu,
	CardOpening,
	IngameRunning,
	IngameBoss,
	HeartPound
}
