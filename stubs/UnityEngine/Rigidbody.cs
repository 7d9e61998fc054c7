// Stand-in for Unity's engine (UnityEngine.Rigidbody), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;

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
    /// non-kinematic body by its velocity, with gravity where it uses gravity. Nothing else is simulated.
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

        /// <summary>After the fixed step's scripts, the bodies of active objects move.</summary>
        internal static void MoveBodies(float deltaTime)
        {
            foreach (Component c in EngineScene.engineComponents)
            {
                if (c is Rigidbody body && !body.isKinematic && !c.isDestroyed && c.owner.activeInHierarchy)
                {
                    if (body.useGravity)
                    {
                        body.velocity += Gravity * deltaTime;
                    }
                    body.transform.position += body.velocity * deltaTime;
                }
            }
        }
    }
}
