/// <summary>
/// The chests earned by completing missions. The profile keeps one per player; nothing in the
/// game reads from it yet.
/// </summary>
public class CompleteBoxManager
{
}
