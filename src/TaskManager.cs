/// <summary>
/// The player's main and daily tasks. The profile keeps one per player; nothing in the game reads
/// from it yet.
/// </summary>
public class TaskManager
{
}
