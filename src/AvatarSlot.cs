/// <summary>
/// The slot an avatar occupies. No file names a slot, so the avatar assets give slots by number.
/// </summary>
public enum AvatarSlot
{
}
