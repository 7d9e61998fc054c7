// Stand-in for Unity's engine (colliders), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>
    /// A box in the object's space (centre and size, scaled, turned and moved by the transform); its
    /// world bounds are the axis-aligned box around it. Physics answers queries and trigger messages
    /// from these boxes; nothing moves by itself.
    /// </summary>
    public abstract class Collider : Component
    {
        private bool enabledFlag = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; }
        }

        private protected Vector3 boxCenter;
        private protected Vector3 boxSize = Vector3.one;

        /// <summary>Enabled and on an active object of the scene.</summary>
        internal bool IsLive
        {
            get { return enabledFlag && !isDestroyed && owner != null && !owner.isAsset && !owner.isDestroyed && owner.activeInHierarchy; }
        }

        /// <summary>The world-space axis-aligned box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 c = boxCenter;
                Vector3 e = boxSize * 0.5f;
                Transform t = transform;
                Bounds result = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        c.x + ((i & 1) == 0 ? -e.x : e.x),
                        c.y + ((i & 2) == 0 ? -e.y : e.y),
                        c.z + ((i & 4) == 0 ? -e.z : e.z));
                    result.Encapsulate(new Bounds(t.TransformPoint(corner), Vector3.zero));
                }
                return result;
            }
        }

        /// <summary>The point of the bounds nearest to the given one.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        /// <summary>The Rigidbody on this object or the nearest parent, if any.</summary>
        internal Rigidbody attachedRigidbody
        {
            get { return owner.GetComponentInParent<Rigidbody>(true); }
        }
    }

    /// <summary>A box collider.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; }
        }

        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; }
        }
    }

    /// <summary>A mesh collider; there are no meshes here, so the mesh is given as its box (center and size).</summary>
    public class MeshCollider : Collider
    {
        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; }
        }

        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; }
        }
    }
}
