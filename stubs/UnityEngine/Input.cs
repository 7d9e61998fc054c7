// Stand-in for Unity's engine (UnityEngine.Input), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    /// <summary>No keyboard here: a key is down only in the frame after a test or the host presses it.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Makes GetKeyDown(key) true during the next frame the loop runs.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
        }
    }
}
