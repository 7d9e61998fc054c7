// Stand-in for Unity's engine (renderers and materials), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>Draws nothing; keeps whether it is shown, its material and its drawing order.</summary>
    public class Renderer : Component
    {
        private bool enabledFlag = true;
        private Material materialValue;
        private int sortingOrderValue;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; }
        }

        public Material material
        {
            get { return materialValue; }
            set { materialValue = value; }
        }

        /// <summary>Drawing order within its sorting layer.</summary>
        public int sortingOrder
        {
            get { return sortingOrderValue; }
            set { sortingOrderValue = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    /// <summary>Drawing settings (an asset); nothing reads them here.</summary>
    public class Material : Object
    {
    }
}
