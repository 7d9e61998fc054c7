using UnityEngine;

/// <summary>
/// A companion running on the ground along the run. Once running it keeps up with the hero's target
/// and never slows below the fastest it has run, so when the hero slows down it runs off ahead. It
/// jumps when the ground in front of it ends and lands back at the height it jumped from.
/// </summary>
public class RunningCompanion : BattleEntity
{
    public string walkAnimation;
    public string firstJumpAnimation;
    public string secondJumpAnimation;
    public float jumpForce = 20f;
    public float gravity = 50f;
    public float gapCheckDistance = 3f;

    protected bool isRunning;
    protected float runSpeed;
    protected bool inAir;
    protected float verticalSpeed;
    protected float runHeight;

    public virtual void StartRunning()
    {
        isRunning = true;
        runSpeed = 0f;
        inAir = false;
        PlayAnimation(GetWalkAnimation(), true, 0.3f);
    }

    protected virtual void FixedUpdate()
    {
        if (!isRunning || VitalityStatus != EntityVitalityStatus.Alive)
        {
            return;
        }

        PlayerTarget playerTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget;
        runSpeed = Mathf.Max(runSpeed, playerTarget.CurrentActualMoveSpeedInSeconds);
        Vector3 direction = playerTarget.direction;
        Vector3 position = transform.position + direction * runSpeed * Time.fixedDeltaTime;

        if (inAir)
        {
            verticalSpeed -= gravity * Time.fixedDeltaTime;
            position.y += verticalSpeed * Time.fixedDeltaTime;
            if (verticalSpeed < 0f && position.y <= runHeight)
            {
                position.y = runHeight;
                inAir = false;
                PlayAnimation(GetWalkAnimation(), true, 0.3f);
            }
        }
        else if (IsGroundBelow(position) && !IsGroundBelow(position + direction * gapCheckDistance))
        {
            inAir = true;
            runHeight = position.y;
            verticalSpeed = jumpForce;
            JumpedOnce();
        }

        transform.position = position;
    }

    protected bool IsGroundBelow(Vector3 position)
    {
        RaycastHit hit;
        return Physics.Raycast(position + Vector3.up, Vector3.down, out hit, 3f, 1 << LayerMask.NameToLayer("GroundLayer"));
    }

    protected virtual void JumpedOnce()
    {
        string animation = GetFirstJumpAnimation();
        if (animation != null)
        {
            PlayAnimation(animation, false, 0.3f);
        }
    }

    /// <summary>
    /// Null when there is no such animation.
    /// </summary>
    protected string GetFirstJumpAnimation()
    {
        return string.IsNullOrEmpty(firstJumpAnimation) ? null : firstJumpAnimation;
    }

    protected string GetSecondJumpAnimation()
    {
        return string.IsNullOrEmpty(secondJumpAnimation) ? null : secondJumpAnimation;
    }

    protected virtual string GetWalkAnimation()
    {
        return walkAnimation;
    }
}
