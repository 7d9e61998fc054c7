using UnityEngine;

/// <summary>
/// A thrown weapon that flies in a straight line at the velocity it was shot with.
/// </summary>
public class FlyingWeapon : MonoBehaviour
{
    public Vector3 Velocity { get; private set; }

    public bool IsFlying { get; private set; }

    /// <summary>
    /// velocity is in units per second; the weapon is put under parent while it flies.
    /// </summary>
    public void ShootToDirection(Vector3 velocity, Transform parent)
    {
        transform.parent = parent;
        Velocity = velocity;
        IsFlying = true;
    }

    void OnDisable()
    {
        IsFlying = false;
    }

    void Update()
    {
        if (IsFlying)
        {
            transform.position += Velocity * Time.deltaTime;
        }
    }
}
