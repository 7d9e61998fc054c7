using UnityEngine;

/// <summary>
/// A box around an object, set in the inspector as a centre and size in the object's own units. Its
/// bounds follow the object's position and local scale, so a scaled copy reports a scaled box.
/// </summary>
public class BoundingBox : MonoBehaviour
{
    public Vector3 center = Vector3.zero;
    public Vector3 size = Vector3.one;

    public Bounds bounds
    {
        get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.localScale)); }
    }
}
