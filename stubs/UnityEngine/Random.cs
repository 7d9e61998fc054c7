// Stand-in for Unity's engine (UnityEngine.Random), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>The engine's random numbers.</summary>
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>An int from min (included) to max (excluded); min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
