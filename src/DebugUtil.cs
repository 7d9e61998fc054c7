/// <summary>
/// Development checks: warnings and errors about bad arguments or data, on the engine console.
/// </summary>
public static class DebugUtil
{
    public static void Warn(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void Error(string message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
