// Stand-in for Unity's engine (UnityEngine.RectTransform), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>
    /// The transform of a UI element: a rectangle of size sizeDelta around its position. The anchors
    /// are taken to sit together at the parent's centre with the pivot at the middle, so anchoredPosition
    /// is the x and y of localPosition, and the offsets are the rectangle's corners around it.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [EngineState] private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        private static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);

        public RectTransform()
        {
        }

        internal override void CopyValues(Transform other)
        {
            base.CopyValues(other);
            if (other is RectTransform rect)
            {
                sizeDeltaValue = rect.sizeDeltaValue;
            }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The lower left corner relative to the anchor.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaValue, pivot); }
            set
            {
                Vector2 change = value - offsetMin;
                sizeDeltaValue -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - pivot);
            }
        }

        /// <summary>The upper right corner relative to the anchor.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivot); }
            set
            {
                Vector2 change = value - offsetMax;
                sizeDeltaValue += change;
                anchoredPosition += Vector2.Scale(change, pivot);
            }
        }
    }
}
