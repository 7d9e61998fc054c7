/*
 * Runs a ground enemy in two phases. First, with physics off, it slides along world x at a speed
 * derived from the player's speed, until the camera comes within StartRunOffSet. Then it snaps to
 * the ground, hooks its front and under triggers and walks through a character controller. The
 * triggers make it jump over ground boxes and allies, attack one live enemy, and resume the walk
 * animation on landing. FixedUpdate applies myForce and gravity.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(my_characterController))]
public class RunningBattleEntity : DestroyableBattleEntity
{
    [Header("RunningBattleEntity")]
    public DelegateTriggerEvents frontDelegateTrigger, underDelegateTrigger;

    public float jumpforce;
    public float gravity;
    public string walkAnimationName, attackAnimationName, jumpAnimationName;
    public float rayCastLength;
    public float XOffSet;
    public float YOffSet;
    public float StartRunOffSet;
    protected float moveSpeed;
    protected int groundLayer;
    protected int rayCastLayer;
    protected Vector3 myForce;
    protected bool isAttacked;
    protected bool isAir;
    protected float LastCacualteCharacterMoveSpeed = 0;
    protected bool VISIBLE = false;
    protected Vector3 meetPosition;
    protected float reJumpHeight = -2;
    protected my_characterController charController;
    public override void WakeUp()
    {
        base.WakeUp();
        groundLayer = LayerMask.NameToLayer("GroundLayer");
        rayCastLayer = 1 << groundLayer;
        charController = GetComponent<my_characterController>();
        StartCoroutine(beforeVisible());
    }
    protected IEnumerator beforeVisible()
    {
        rb.useGravity = false;
        rb.isKinematic = true;
        LastCacualteCharacterMoveSpeed = 0;
        VISIBLE = false;
        // meetPosition is the placed position; the entity starts XOffSet back from it in local x.
        meetPosition = transform.position;
        transform.localPosition -= new Vector3(XOffSet, 0, 0);
        while (!VISIBLE)
        {
            CaculateMovingSpeed();
            transform.position += moveSpeed * Time.deltaTime * Vector3.right;
            yield return new WaitForFixedUpdate();
        }
        PlayAnimation(walkAnimationName, true, 0.3f);
        // Removing before adding keeps one handler each when the entity wakes again.
        underDelegateTrigger.TriggerStayListener -= UnderTriggerStay;
        underDelegateTrigger.TriggerStayListener += UnderTriggerStay;

        frontDelegateTrigger.TriggerStayListener -= FrontTriggerStay;
        frontDelegateTrigger.TriggerStayListener += FrontTriggerStay;
        // The walk keeps the last approach speed as its horizontal velocity.
        myForce = new Vector3(moveSpeed, 0f, 0f);
        isAttacked = false;
        rb.useGravity = true;
        rb.isKinematic = false;
    }
    protected virtual void CaculateMovingSpeed()
    {
        float distance = Camera.main.transform.position.x - transform.position.x;
        // Visibility is judged on x alone: camera x minus entity x below StartRunOffSet.
        if (distance < StartRunOffSet)
        {
            VISIBLE = true;
            ResetPositionY();
        }
        float targetCurrentSpeedInSeconds = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.CurrentActualMoveSpeedInSeconds;
        // LastCacualteCharacterMoveSpeed is zeroed in beforeVisible, so the first call with a
        // non-zero player speed always computes.
        if (Mathf.Approximately(targetCurrentSpeedInSeconds, 0.0f) || Mathf.Approximately(targetCurrentSpeedInSeconds, LastCacualteCharacterMoveSpeed))
            return;

        float playerToMeetingDistance = meetPosition.x - target.transform.position.x;
        float playerTimeForFlight = (playerToMeetingDistance / targetCurrentSpeedInSeconds);

        float offsetFromMeet = transform.position.x - meetPosition.x;
        // Example: meetPosition.x 100 and the player at x 40 running 20 units/s give 3 s; standing
        // at x 130, offsetFromMeet is 30 and moveSpeed 10 units/s.
        moveSpeed = offsetFromMeet / playerTimeForFlight;
        LastCacualteCharacterMoveSpeed = targetCurrentSpeedInSeconds;
    }

    protected void ResetPositionY()
    {
        RaycastHit hit;
        // Casts upward from 30 units below over 60 units on the ground layer; for a box collider
        // the hit is its underside, so adding its bounds height plus YOffSet places the entity
        // above its top.
        if (Physics.Raycast(transform.position + new Vector3(0, -30, 0), Vector3.up, out hit, 30 * 2, rayCastLayer))
        {
            if (hit.collider != null)
            {
                float neddedY = hit.collider.bounds.size.y + YOffSet;
                transform.position = hit.point + Vector3.up * neddedY;
            }
        }
    }
    protected void FrontTriggerStay(Collider coll)
    {
        if (VitalityStatus != ActiveVitalityStatus.Alive)
            return;

        // A ground collider with a BoxCollider ahead is an obstacle to jump; other ground is
        // ignored.
        if (coll.gameObject.layer == groundLayer)
        {
            BoxCollider box = coll.GetComponent<BoxCollider>();
            if (box != null)
            {
                DoJump();
            }
            return;
        }
        BattleEntity ent = coll.GetComponent<BattleEntity>();
        if (ent == null && coll.transform.parent != null)
            ent = coll.transform.parent.GetComponent<BattleEntity>();
        if (ent == null || ent.VitalityStatus != ActiveVitalityStatus.Alive)
            return;

        if (ent.OnSameSide(sidedWith))
        {
            DoJump();
            return;
        }
        Attack(ent);
    }
    protected void UnderTriggerStay(Collider coll)
    {
        if (VitalityStatus != ActiveVitalityStatus.Alive)
            return;
        if (coll.gameObject.layer == groundLayer)
        {
            // Trigger-stay fires every physics step, so only the first ground contact after a jump
            // starts Land.
            if (isAir)
            {
                isAir = false;
                StartCoroutine(Land());
            }
            return;
        }
        BattleEntity ent = coll.GetComponent<BattleEntity>();
        if (ent == null && coll.transform.parent != null)
            ent = coll.transform.parent.GetComponent<BattleEntity>();
        if (ent == null || ent.VitalityStatus != ActiveVitalityStatus.Alive)
            return;
        if (ent.OnSameSide(sidedWith))
        {
            DoJump();
            return;
        }
        Attack(ent);
    }
    protected IEnumerator Land()
    {
        // The short wait lets a jump that starts right after landing keep its animation, because
        // isAir is checked again afterwards.
        yield return new WaitForSeconds(0.1f);
        if (!isAir)
        {
            PlayAnimation(walkAnimationName, true, 0.3f);
        }
    }

    void FixedUpdate()
    {
        if (!VISIBLE || VitalityStatus != ActiveVitalityStatus.Alive)
            return;
        // Inside FixedUpdate Time.deltaTime is the fixed step, so myForce acts as velocity per
        // second.
        charController.Move(myForce * Time.deltaTime);

        if (!charController.isGrounded)
        {
            // Cast a sphere to see if we might have missed the ground because we fell through too quickly.
            bool didFindGround = Physics.SphereCast(new Ray(center(0.0f), Vector3.down), charController.radius * 0.5f, rayCastLength, rayCastLayer);
            if (!didFindGround)
            {
                // Missing the ground and dropping below reJumpHeight (-2 by default) triggers a
                // recovery jump.
                if (transform.position.y < reJumpHeight)
                {
                    DoJump();
                }

            }

            myForce.y -= gravity * Time.deltaTime;
        }
        else
        {

            // Grounded, downward velocity is capped at one step of gravity so falling speed does
            // not build up, while a positive jump velocity is kept.
            myForce.y = Mathf.Max(myForce.y, -gravity * Time.deltaTime);
        }
    }
    public Vector3 center(float extraY = 0f)
    {
        Vector3 pos = transform.position;
        pos += charController.center;
        pos.y += extraY;
        return pos;
    }

    protected void DoJump()
    {
        // Ignored while still rising, so repeated trigger-stay calls cannot restart a jump; z
        // velocity is set to zero.
        if (myForce.y > 0)
            return;
        myForce = new Vector3(myForce.x, jumpforce, 0);
        isAir = true;
        PlayAnimation(jumpAnimationName, false, 0.3f);
    }

    protected void Attack(BattleEntity ent)
    {
        // One attack per wake, since isAttacked is cleared only in beforeVisible; hits from the
        // under trigger are also reported with the front trigger.
        if (isAttacked)
            return;
        if (!AnimationTarget.IsPlaying(attackAnimationName))
        {
            PlayAnimation(attackAnimationName, false, 0.3f);
        }
        isAttacked = true;
        EnemyCollidedWithWeapon(frontDelegateTrigger, ent);
    }
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.down * rayCastLength);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.down * YOffSet);
    }
}
