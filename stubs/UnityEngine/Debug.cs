// Stand-in for Unity's engine (UnityEngine.Debug), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;

namespace UnityEngine
{
    /// <summary>Writes the game's log to the console.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            Console.WriteLine("Error: " + message + (ReferenceEquals(context, null) ? "" : " (" + context.name + ")"));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }
}
