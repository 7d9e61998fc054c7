/*
 * Moves a saver object to pick up a player, carries them as a child of playerPosition and releases
 * them, tracking whether a rescue is in progress in CurrentState. GapSaveAction runs GoToRescue,
 * RescuePlayer and LetGoOfPlayer in that order. playerToRescue and oldParent hold the state
 * between these calls, so only one player can be held at a time.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class SaverLogic : MonoBehaviour
{
    public enum RescueState
    {
        Idle,
        OnRescue,
    }

    [EventRef] public string onSaveAudio;
    public string onSaveAnimation;
    public Transform playerPosition;
    public float toRescueTime = 0.3f;
    public float bringBackTime = 2f;
    public Vector3 rescuePositionOffset = new Vector3(0, 8f, 0);

    public bool DelayRescue { get; set; }

    public RescueState CurrentState { get; protected set; }

    protected Transform oldParent;
    protected PlayerCharacter playerToRescue;

    void Awake()
    {
        CurrentState = RescueState.Idle;
    }

    /// <summary>
    /// Waits until no other carrier has reserved the player, then reserves the player and makes
    /// them invincible. It then waits out DelayRescue and flies to the player at rate
    /// 1/toRescueTime before attaching them.
    /// </summary>
    public virtual IEnumerator GoToRescue(PlayerCharacter player)
    {
        playerToRescue = player;
        while (playerToRescue.IsReservedForCarrying)
        {
            // Wait for save action to be cleared
            yield return null;
        }
        playerToRescue.IsReservedForCarrying = true;
        playerToRescue.ForceUnmount();
        CurrentState = RescueState.OnRescue;
        playerToRescue.Invincible = true;
        while (DelayRescue)
        {
            yield return null;
        }
        SoundManager<GameSoundManager>.instance.PlaySoundOnce(onSaveAudio);
        yield return StartCoroutine(
            UtilityFunctions.MoveToPosition(transform, transform.position, playerToRescue.transform, 1f / toRescueTime, Vector3.zero)
        );
        playerToRescue.MakeCharacterCarried(true);
        MakeSaverParent(playerToRescue);
    }

    /// <summary>
    /// Moves the saver, with the attached player, to the player target plus rescuePositionOffset,
    /// keeping its Z.
    /// </summary>
    public virtual IEnumerator RescuePlayer()
    {
        yield return StartCoroutine(
            UtilityFunctions.MoveToPositionIgnoringZ(transform, transform.position,
                SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.targetTransform, 1f / bringBackTime, rescuePositionOffset)
        );
    }

    public virtual IEnumerator LetGoOfPlayer()
    {
        // There is nothing to release when no rescue is holding a player.
        if (playerToRescue == null)
        {
            yield break;
        }
        RestorePlayerParent(playerToRescue);
        playerToRescue.IsReservedForCarrying = false;
        playerToRescue.MakeCharacterCarried(false);
        playerToRescue.Invincible = false;
        SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.ActivateFillGaps();
        SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.DeactivateFillGaps();
        // Back to Idle, so GapSaveAction may start the next rescue.
        CurrentState = RescueState.Idle;
        playerToRescue = null;
    }

    protected void MakeSaverParent(PlayerCharacter cha)
    {
        oldParent = cha.transform.parent;
        // The player snaps to playerPosition's origin so that it moves with the saver.
        cha.transform.parent = playerPosition;
        cha.transform.localPosition = Vector3.zero;
    }

    protected void RestorePlayerParent(PlayerCharacter cha)
    {
        cha.transform.parent = oldParent;
    }
}
