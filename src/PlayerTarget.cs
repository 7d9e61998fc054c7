using UnityEngine;

/// <summary>
/// The point the run moves on: it travels along direction (toward -X) at the run speed plus any
/// temporary speed modifier (carriers and savers raise it while they carry the hero), and stands
/// still while paused. The hero and its helpers follow targetTransform. Speeds are in units per
/// second.
/// </summary>
public class PlayerTarget : MonoBehaviour
{
    /// <summary>
    /// Unit vector of the run's direction.
    /// </summary>
    public Vector3 direction = Vector3.left;

    /// <summary>
    /// Where the hero is to be; this object's own transform when not set.
    /// </summary>
    public Transform targetTransform;

    private float temporarySpeedModifier;

    /// <summary>
    /// Starts paused; IngameController unpauses it when the run starts.
    /// </summary>
    public bool Paused { get; set; }

    /// <summary>
    /// The run speed of the current speed level.
    /// </summary>
    public float CurrentRunSpeed { get; set; }

    /// <summary>
    /// The run speed per second, without the temporary modifier.
    /// </summary>
    public float CurrentRunSpeedInSeconds
    {
        get { return CurrentRunSpeed; }
    }

    /// <summary>
    /// The speed the target really moves at per second: the run speed plus the temporary modifier.
    /// </summary>
    public float CurrentActualMoveSpeedInSeconds
    {
        get { return CurrentRunSpeedInSeconds + temporarySpeedModifier; }
    }

    void Awake()
    {
        Paused = true;
        if (targetTransform == null)
        {
            targetTransform = transform;
        }
    }

    public float GetTemporarySpeedModifier()
    {
        return temporarySpeedModifier;
    }

    public void AddTemporarySpeedModifier(float speed)
    {
        temporarySpeedModifier += speed;
    }

    public Vector3 GetTargetPosition()
    {
        return (targetTransform != null ? targetTransform : transform).position;
    }

    void Update()
    {
        if (Paused)
        {
            return;
        }

        transform.position += direction * (CurrentActualMoveSpeedInSeconds * Time.deltaTime);
    }
}
