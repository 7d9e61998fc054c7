// Stand-in for Unity's engine (UnityEngine.Transform), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of an object, relative to its parent; the hierarchy of objects.</summary>
    public class Transform : Component, IEnumerable
    {
        [EngineState] internal Transform parentTransform;
        [EngineState] internal readonly List<Transform> children = new List<Transform>();
        [EngineState] private Vector3 localPositionValue;
        [EngineState] private Quaternion localRotationValue = Quaternion.identity;
        [EngineState] private Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        /// <summary>Takes over the local position, rotation and scale of another transform.</summary>
        internal virtual void CopyValues(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }

        /// <summary>Takes the place of another transform in the hierarchy (when one replaces the other).</summary>
        internal void TakePlaceOf(Transform other)
        {
            CopyValues(other);
            parentTransform = other.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            }
            children.AddRange(other.children);
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
            other.children.Clear();
            other.parentTransform = null;
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>The world scale, taken as the product of the local scales (rotations ignored).</summary>
        internal Vector3 lossyScale
        {
            // Internal here, though Unity's lossyScale is public.
            get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
        }

        /// <summary>From this transform's local space to world space.</summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            // Internal here, though Unity's TransformPoint is public.
            Vector3 inParent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        /// <summary>From world space to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 inParent = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        /// <summary>Turns the transform by angle degrees about an axis of its own space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves the transform under a new parent (last child), keeping its world placement if asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            for (Transform p = parent; p != null; p = p.parentTransform)
            {
                if (p == this)
                {
                    Debug.LogError("A transform cannot become a child of itself or its children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                EngineScene.SyncTree(gameObject);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // Unity throws a UnityException for an index out of range, but here the list's
            // ArgumentOutOfRangeException comes instead.
            return children[index];
        }

        /// <summary>The child of that name, or a descendant by a path of names separated by '/'.</summary>
        public Transform FindChild(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        /// <summary>Goes over the direct children.</summary>
        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }
}
