/// <summary>
/// 月度会员卡: the monthly membership card. The profile keeps one per player; nothing in the game
/// reads from it yet.
/// </summary>
public class MonthCardHandler
{
}
