using UnityEngine;

/// <summary>
/// The game's own character controller: Move shifts the object by the motion given but not into
/// the ground (colliders on GroundLayer), sideways or from above or below; it records the sides and
/// the top it touched, and whether it stands on the ground.
/// </summary>
public class my_characterController : MonoBehaviour
{
    public float radius = 0.5f;
    public float height = 2f;
    public Vector3 center = Vector3.zero;

    public bool isGrounded { get; private set; }

    public CollisionFlags CollisionFlags { get; private set; }

    public CollisionFlags Move(Vector3 motion)
    {
        CollisionFlags flags = CollisionFlags.None;
        bool grounded = false;
        int groundMask = 1 << LayerMask.NameToLayer("GroundLayer");
        float halfHeight = Mathf.Max(height * 0.5f, radius);
        Vector3 position = transform.position;
        RaycastHit hit;

        if (!Mathf.Approximately(motion.x, 0f))
        {
            Vector3 side = motion.x > 0f ? Vector3.right : Vector3.left;
            if (Physics.Raycast(position + center, side, out hit, radius + Mathf.Abs(motion.x), groundMask))
            {
                position.x = hit.point.x - side.x * radius - center.x;
                flags |= CollisionFlags.Sides;
            }
            else
            {
                position.x += motion.x;
            }
        }
        position.z += motion.z;

        if (motion.y <= 0f)
        {
            if (Physics.Raycast(position + center, Vector3.down, out hit, halfHeight + Mathf.Abs(motion.y), groundMask))
            {
                position.y = hit.point.y + halfHeight - center.y;
                grounded = true;
            }
            else
            {
                position.y += motion.y;
            }
        }
        else if (Physics.Raycast(position + center, Vector3.up, out hit, halfHeight + motion.y, groundMask))
        {
            position.y = hit.point.y - halfHeight - center.y;
            flags |= CollisionFlags.Above;
        }
        else
        {
            position.y += motion.y;
        }

        transform.position = position;
        CollisionFlags = flags;
        isGrounded = grounded;
        return flags;
    }
}
