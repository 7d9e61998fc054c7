/// <summary>
/// Something that changes how a run plays (a booster level change, a start bonus), kept by the
/// ModifierController under its kind's tag.
/// </summary>
public interface IGameModifier
{
}
