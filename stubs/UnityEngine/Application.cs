// Stand-in for Unity's engine (UnityEngine.Application), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistentPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>The folder for the player's saved files; the host or a test sets it. It is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }
    }
}
