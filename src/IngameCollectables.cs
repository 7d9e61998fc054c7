/// <summary>
/// What a run counts as collected: diamonds (plain and additional), destroyed buildings, killed
/// enemies, gems and the event lolipops.
/// </summary>
public enum IngameCollectables
{
    Diamond,
    AdditionDiamond,
    Destruction,
    Enemy,
    Gem,
    Lolipop,
}
