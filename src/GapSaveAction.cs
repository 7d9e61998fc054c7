/*
 * Companion action that turns gap damage to the player into a rescue. Activate registers
 * SavePlayer as a damage mitigator on the player. A qualifying gap hit then runs
 * PlayerRescueSequence, which drives SaverLogic to fetch, lift and release the player, clears
 * enemies at the landing spot, flies away for a cooldown and flies back before registering again.
 * IsActionOverridingMovement stays true from the lift until the fly back ends, so gap hits in
 * between pass through unmitigated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;

public class GapSaveAction : CompanionAction
{
    /// <summary>
    /// Raised with true when a rescue starts and with false once the saver has flown back.
    /// </summary>
    public delegate void GapSaverStateChanged(bool isActive);
    public event GapSaverStateChanged GapSaverStateChangedListeners;

    public SaverLogic saverLogic;
    public float flightExtendTime = 5f;
    public float carrySpeed = 2f;
    public float carryHeight = 18f;
    public float flyBackTime = 5f;
    public float landingAreaDamageRadius = 20f;
    [EventRef] public string wallBubbleActivationAudio;
    /// <summary>
    /// Preferred key in the player's DamageMitigators; AddSaveSequence moves up from it to the
    /// first free key below 1000.
    /// </summary>
    public int index = 999;
    public GameObject visualsToHideOnInactive;
    protected int indexAddition = 0;
    /// <summary>
    /// Cooldown seconds left before PlayerAboutToDie accepts another gap death; WaitForActivation
    /// counts it down.
    /// </summary>
    protected float timeUntilSaveReady = 0f;
    protected bool saveActionPending = false;

    /// <summary>
    /// Makes the customization boosters run setUpCustomization on this object only once, at the
    /// first triggered rescue.
    /// </summary>
    private bool haveSetCustomizations = false;

    /// <summary>
    /// Forwards to SaverLogic, whose GoToRescue waits while this is true.
    /// </summary>
    public bool DelayRescue
    {
        get { return saverLogic.DelayRescue; }
        set { saverLogic.DelayRescue = value; }
    }

    public override void Activate(BattleEntity target)
    {
        base.Activate(target);
        timeUntilSaveReady = 0f;
        AddSaveSequence();
        saveActionPending = false;
    }

    protected void AddSaveSequence()
    {
        // Probes keys upward from index; e.g. with index 999 and key 999 taken, 1000 is reached
        // and nothing is registered.
        indexAddition = 0;
        BoostablePlayerCharacter player = SceneSingletonRequireExisting<IngameController>.Instance.Player;
        while (player.DamageMitigators.ContainsKey(index + indexAddition))
        {
            indexAddition++;
        }
        if (index + indexAddition >= 1000)
        {
            return;
        }
        player.DamageMitigators.Add(index + indexAddition, SavePlayer);
    }

    /// <summary>
    /// Lets damage through unchanged while paused, for non-gap sources, for zero or negative
    /// damage, or while the saver is carrying or away. Otherwise it zeroes the damage even if a
    /// rescue is already under way, and starts a new rescue only when SaverLogic is not OnRescue.
    /// </summary>
    protected void SavePlayer(BattleEntity ent, ref int damage, BattleEntity fromEntity, BattleEntity.DamageSourceType dtype)
    {
        if (isPaused)
        {
            return;
        }

        if (dtype != BattleEntity.DamageSourceType.Gap
            || IsActionOverridingMovement
            || damage <= 0
        )
        {
            return;
        }

        SoundManager<GameSoundManager>.instance.PlaySoundOnce(wallBubbleActivationAudio);

        if (!haveSetCustomizations)
        {
            haveSetCustomizations = true;
            for (int i = 0; i < SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters.Count; i++)
            {
                SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters[i].setUpCustomization(gameObject);
            }
        }
        if (saverLogic.CurrentState != SaverLogic.RescueState.OnRescue)
        {
            if (GapSaverStateChangedListeners != null)
            {
                GapSaverStateChangedListeners(true);
            }
            StartCoroutine(PlayerRescueSequence(ent as PlayerCharacter));
        }
        damage = 0;
        SceneSingletonRequireExisting<IngameController>.Instance.Player.hasSaved = true;
    }

    /// <summary>
    /// Same trigger as SavePlayer for a death check, but also refused while the cooldown runs;
    /// returns true when a rescue takes over the gap death.
    /// </summary>
    protected bool PlayerAboutToDie(PlayerCharacter cha, BattleEntity.DamageSourceType reason, BattleEntity from)
    {
        if (reason != BattleEntity.DamageSourceType.Gap
            || timeUntilSaveReady > 0f
            || IsActionOverridingMovement
        )
        {
            return false;
        }

        if (!haveSetCustomizations)
        {
            haveSetCustomizations = true;
            for (int i = 0; i < SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters.Count; i++)
            {
                SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters[i].setUpCustomization(gameObject);
            }
        }
        if (saverLogic.CurrentState != SaverLogic.RescueState.OnRescue)
        {
            if (GapSaverStateChangedListeners != null)
            {
                GapSaverStateChangedListeners(true);
            }
            StartCoroutine(PlayerRescueSequence(cha));
        }

        return true;
    }

    /// <summary>
    /// Each step waits for the previous one: fetch and attach the player, lift, optional carry,
    /// release, then clear enemies within landingAreaDamageRadius of the drop point.
    /// </summary>
    protected IEnumerator PlayerRescueSequence(PlayerCharacter player)
    {
        player.ForceUnmount();
        player.heroVisuals.SetActive(false);
        yield return StartCoroutine(saverLogic.GoToRescue(player));
        owner.PlayAnimation((owner as GapSaver).saverAnimation, true, 0.3f, 1f, 0f, 1f);
        yield return StartCoroutine(saverLogic.RescuePlayer());
        // From here to the end of the sequence, SavePlayer and PlayerAboutToDie ignore gap hits.
        IsActionOverridingMovement = true;
        if (flightExtendTime > 0f)
        {
            yield return StartCoroutine(Carry(flightExtendTime));
        }
        yield return StartCoroutine(saverLogic.LetGoOfPlayer());
        player.heroVisuals.SetActive(true);
        owner.PlayAnimation((owner as GapSaver).flyingAnimation, true, 0.3f, 1f, 0f, 1f);
        UtilityFunctions.DestroyEnemiesAroundArea(owner, transform.position, landingAreaDamageRadius, false, true);
        // Cooldown is the chosen attribute minus flyBackTime; e.g. 20 and 5 leave 15 seconds of
        // waiting before the fly back. A result of zero or less skips the wait.
        timeUntilSaveReady = useSecondaryAttributeInsteadOfPrimary ? attributes[1] : attributes[0];
        timeUntilSaveReady -= flyBackTime;
        yield return StartCoroutine(FlyAway());
        yield return StartCoroutine(WaitForActivation());

        yield return StartCoroutine(FlyBack());

        if (GapSaverStateChangedListeners != null)
        {
            GapSaverStateChangedListeners(false);
        }
        // The mitigator is registered again only after the saver is back with the player.
        AddSaveSequence();
        IsActionOverridingMovement = false;
    }

    /// <summary>
    /// Adds the difference between carrySpeed and the current run speed as a temporary modifier,
    /// e.g. 2 - 6 = -4, and removes the same amount afterwards. Meanwhile the saver drifts left at
    /// carrySpeed and rises at the same rate until it reaches carryHeight.
    /// </summary>
    protected IEnumerator Carry(float time)
    {
        PlayerTarget playerTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget;
        float addition = carrySpeed - playerTarget.CurrentRunSpeedInSeconds;
        playerTarget.AddTemporarySpeedModifier(addition);
        while (time > 0f)
        {
            time -= Time.deltaTime;
            Vector3 pos = transform.position;
            pos.x = pos.x - carrySpeed * Time.deltaTime;
            pos.y = Mathf.Min(carryHeight, pos.y + (carrySpeed * Time.deltaTime));
            transform.position = pos;
            yield return null;
        }
        playerTarget.AddTemporarySpeedModifier(-addition);
    }

    protected IEnumerator FlyAway()
    {
        // Moves 100 units straight up, then hides the visuals for the cooldown.
        Vector3 target = transform.position + (Vector3.up * 100f);
        yield return StartCoroutine(UtilityFunctions.MoveToPosition(transform, transform.position, target, 0.3f));
        if (visualsToHideOnInactive != null)
        {
            visualsToHideOnInactive.SetActive(false);
        }
    }

    protected IEnumerator FlyBack()
    {
        yield return StartCoroutine(
            UtilityFunctions.MoveToPosition(transform, transform.position,
                SceneSingletonRequireExisting<IngameController>.Instance.Player.transform, 1f / flyBackTime, Vector3.zero)
        );
    }

    /// <summary>
    /// Counts the cooldown down each frame and shows the visuals again when it ends.
    /// </summary>
    protected IEnumerator WaitForActivation()
    {
        while (timeUntilSaveReady > 0f)
        {
            timeUntilSaveReady -= Time.deltaTime;
            yield return null;
        }
        if (visualsToHideOnInactive != null)
        {
            visualsToHideOnInactive.SetActive(true);
        }
    }

    public override float GetForceX()
    {
        return 0f;
    }

    public override float GetForceY()
    {
        return 0f;
    }
}
