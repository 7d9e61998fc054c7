// Stand-in for Unity's engine (UnityEngine.Rigidbody), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
    }

    /// <summary>
    /// A physics body's state. Forces change the velocities it keeps (an impulse at once, a force over
    /// one fixed step), MovePosition moves the object straight away, and each fixed step moves a
    /// non-kinematic body by its velocity, with gravity where it uses gravity, and lets it come to rest
    /// on solid colliders below it. Nothing else is simulated.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public RigidbodyConstraints constraints;

        internal Vector3 angularVelocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += Change(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += Change(torque, mode);
        }

        private Vector3 Change(Vector3 amount, ForceMode mode)
        {
            float perMass = mass > 0f ? 1f / mass : 0f;
            return mode == ForceMode.Impulse ? amount * perMass : amount * perMass * Time.fixedDeltaTime;
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// After the fixed step's scripts, the bodies of active objects move. A body moving down whose
        /// own solid collider would go into another object's solid collider comes to rest on top of it
        /// and loses its downward speed; nothing else collides.
        /// </summary>
        internal static void MoveBodies(float deltaTime)
        {
            List<Collider> solids = null;
            foreach (Component c in EngineScene.engineComponents)
            {
                if (c is Rigidbody body && !body.isKinematic && !c.isDestroyed && c.owner.activeInHierarchy)
                {
                    if (body.useGravity)
                    {
                        body.velocity += Gravity * deltaTime;
                    }
                    Vector3 step = body.velocity * deltaTime;
                    if (step.y < 0f)
                    {
                        solids = solids ?? Physics.Live(~0).FindAll(collider => !collider.isTrigger);
                        float drop = body.Drop(step, solids);
                        if (drop > step.y)
                        {
                            step.y = drop;
                            body.velocity.y = 0f;
                        }
                    }
                    body.transform.position += step;
                }
            }
        }

        /// <summary>How far down the step can take this body before one of its solid colliders rests on another's top.</summary>
        private float Drop(Vector3 step, List<Collider> solids)
        {
            float drop = step.y;
            foreach (Collider own in solids)
            {
                if (own.attachedRigidbody != this)
                {
                    continue;
                }
                Bounds moved = own.bounds;
                moved.center += new Vector3(step.x, 0f, step.z);
                foreach (Collider other in solids)
                {
                    Bounds b = other.bounds;
                    bool above = moved.min.y >= b.max.y - 0.001f && moved.min.y + drop < b.max.y;
                    if (above && other.attachedRigidbody != this && moved.min.x < b.max.x && moved.max.x > b.min.x && moved.min.z < b.max.z && moved.max.z > b.min.z)
                    {
                        drop = b.max.y - moved.min.y;
                    }
                }
            }
            return drop;
        }
    }
}
