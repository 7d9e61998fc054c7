// Stand-in for Unity's engine (UnityEngine.Sprite), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>A picture for the UI or a sprite renderer; only its name is kept, nothing is drawn.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
