/// <summary>
/// An enemy that the hero can destroy.
/// </summary>
public class DestroyableBattleEntity : ActiveBattleEntity
{
}
