/*
 * Serializable pairing of a background music type with its FMOD event path.
 */
using System;
using FMOD.Studio;

[Serializable]
public class BGMPathDefinition {

	public BGMType ambientAudioType;
	[FMODUnity.EventRef]
	public string path;

}
