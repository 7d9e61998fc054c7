using System;

/// <summary>
/// The game's log, written to the engine console. Error carries the stack trace of the call unless
/// the caller passes false (an expected, already handled failure).
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Warning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void Error(string message, bool withStackTrace = true)
    {
        if (withStackTrace)
        {
            message += Environment.NewLine + Environment.StackTrace;
        }
        UnityEngine.Debug.LogError(message);
    }
}
