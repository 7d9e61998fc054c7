// Stand-in for Unity's engine (UnityEngine.Physics), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The side a character controller's last move touched something on.</summary>
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// Queries over the world bounds of the enabled colliders of active objects (triggers included),
    /// filtered by a mask of layers, and the trigger messages the loop sends after each fixed step.
    /// </summary>
    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live(layerMask))
            {
                if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        /// <summary>The nearest collider the ray enters within maxDistance (not those it starts inside).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
        }

        /// <summary>A sphere swept along the ray: the ray against the boxes grown by the radius.</summary>
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, out hit);
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool hitAny = false;
            foreach (Collider c in Live(layerMask))
            {
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float distance;
                Vector3 normal;
                if (Enter(b, origin, dir, out distance, out normal) && distance <= maxDistance && (!hitAny || distance < hitInfo.distance))
                {
                    hitAny = true;
                    hitInfo.distance = distance;
                    hitInfo.point = origin + dir * distance;
                    hitInfo.normal = normal;
                    hitInfo.collider = c;
                }
            }
            return hitAny;
        }

        /// <summary>Where a ray from outside the box enters it (slab test).</summary>
        private static bool Enter(Bounds b, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            normal = Vector3.zero;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis];
                float t2 = (hi[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0)
                    {
                        normal.x = sign;
                    }
                    else if (axis == 1)
                    {
                        normal.y = sign;
                    }
                    else
                    {
                        normal.z = sign;
                    }
                }
                far = Math.Min(far, t2);
            }
            distance = near;
            return near >= 0f && near <= far;
        }

        /// <summary>The enabled colliders of active objects on the mask's layers.</summary>
        internal static List<Collider> Live(int layerMask)
        {
            List<Collider> live = new List<Collider>();
            foreach (Component c in EngineScene.engineComponents)
            {
                if (c is Collider collider && collider.IsLive && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    live.Add(collider);
                }
            }
            return live;
        }

        /// <summary>
        /// After a fixed step: pairs of live colliders, one of them a trigger, not on one object or
        /// under one Rigidbody (those make up a single body), whose bounds have come to overlap get
        /// OnTriggerEnter, go on overlapping OnTriggerStay, and part OnTriggerExit. Each side's scripts
        /// (disabled ones too, as in the engine, and those on its Rigidbody's object if that is another)
        /// are told of the other collider. Unlike the engine, a pair needs no Rigidbody at all.
        /// </summary>
        internal static void CheckTriggers()
        {
            List<Collider> live = Live(~0);
            List<(Collider collider, Bounds bounds)> boxes = new List<(Collider, Bounds)>();
            Dictionary<Collider, Rigidbody> bodies = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in live)
            {
                boxes.Add((c, c.bounds));
                bodies[c] = c.attachedRigidbody;
            }
            boxes.Sort((a, b) => a.bounds.min.x.CompareTo(b.bounds.min.x));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> order = new List<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count && boxes[j].bounds.min.x <= boxes[i].bounds.max.x; j++)
                {
                    Collider a = boxes[i].collider;
                    Collider b = boxes[j].collider;
                    bool oneBody = a.owner == b.owner || (bodies[a] != null && bodies[a] == bodies[b]);
                    if ((a.isTrigger || b.isTrigger) && !oneBody && boxes[i].bounds.Intersects(boxes[j].bounds))
                    {
                        (Collider, Collider) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                        now.Add(pair);
                        order.Add(pair);
                    }
                }
            }
            foreach ((Collider a, Collider b) in order)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Tell(a, b, message);
                Tell(b, a, message);
            }
            foreach ((Collider a, Collider b) in new List<(Collider, Collider)>(touching))
            {
                if (!now.Contains((a, b)) && a.IsLive && b.IsLive)
                {
                    Tell(a, b, "OnTriggerExit");
                    Tell(b, a, "OnTriggerExit");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Tell(Collider receiver, Collider other, string message)
        {
            if (!receiver.IsLive || !other.IsLive)
            {
                return;
            }
            Send(receiver.gameObject, other, message);
            Rigidbody body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject)
            {
                Send(body.gameObject, other, message);
            }
        }

        private static void Send(GameObject target, Collider other, string message)
        {
            foreach (Component c in target.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
                {
                    EngineMessages.Send(mb, message, other);
                }
            }
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }

    /// <summary>Layer names: the engine's own and those the game uses.</summary>
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "GroundLayer";
            names[9] = "EnemyLayer";
            names[10] = "PlayerWeapon";
        }

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }
    }
}
