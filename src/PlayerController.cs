using UnityEngine;

/// <summary>
/// Moves the hero along the run: once the hero runs, it keeps up with the player target on x each
/// frame, and its character controller (when it has one) carries the bounce and the fall under
/// gravity and keeps it out of the ground. A dead hero, or one a carrier or saver has taken, is left
/// alone.
/// </summary>
public class PlayerController : MonoBehaviour
{
    private BoostablePlayerCharacter hero;
    private CharacterControllerModule characterController;

    void Awake()
    {
        hero = GetComponent<BoostablePlayerCharacter>();
        characterController = GetComponent<CharacterControllerModule>();
    }

    void Update()
    {
        if (hero == null || !hero.IsRunning || hero.VitalityStatus != BattleEntity.EntityVitalityStatus.Alive
            || hero.IsCarringOrReservedForCarring || !SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            return;
        }

        float dt = Time.deltaTime;
        float toTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.GetTargetPosition().x - transform.position.x;
        if (characterController == null)
        {
            Vector3 position = transform.position;
            position.x += toTarget;
            transform.position = position;
            return;
        }

        characterController.UpdateAdditionalForceX(dt);
        characterController.UpdateAdditionalForceY(dt);
        Vector2 force = characterController.additionalForce;
        characterController.Move(new Vector3(toTarget + force.x * dt, force.y * dt, 0.0f));
    }
}
