// Stand-in for Unity's engine (UnityEngine.Bounds), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>An axis-aligned box given by its centre and size.</summary>
    public struct Bounds
    {
        private Vector3 centerValue;
        private Vector3 extentsValue;

        public Bounds(Vector3 center, Vector3 size)
        {
            centerValue = center;
            extentsValue = size * 0.5f;
        }

        public Vector3 center
        {
            get { return centerValue; }
            set { centerValue = value; }
        }

        public Vector3 size
        {
            get { return extentsValue * 2f; }
            set { extentsValue = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return extentsValue; }
            set { extentsValue = value; }
        }

        public Vector3 min
        {
            get { return centerValue - extentsValue; }
        }

        public Vector3 max
        {
            get { return centerValue + extentsValue; }
        }

        /// <summary>Grows the box to take in another one.</summary>
        public void Encapsulate(Bounds bounds)
        {
            Vector3 lo = Min(min, bounds.min);
            Vector3 hi = Max(max, bounds.max);
            centerValue = (lo + hi) * 0.5f;
            extentsValue = (hi - lo) * 0.5f;
        }

        internal bool Intersects(Bounds other)
        {
            Vector3 a0 = min;
            Vector3 a1 = max;
            Vector3 b0 = other.min;
            Vector3 b1 = other.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        /// <summary>The point of the box nearest to the given one (the point itself when inside).</summary>
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        private static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        }

        private static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        }

        public override string ToString()
        {
            return "Center: " + centerValue + ", Extents: " + extentsValue;
        }
    }
}
