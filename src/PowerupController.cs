using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the hero its power-ups and ends them when their time runs out. A shield keeps all damage
/// off the hero; a dash also keeps damage off and speeds the run up by dashSpeedBonus, and has the
/// run's carrier (if its CarrierController holds one) carry the hero while it lasts. A power-up
/// lasts its base duration plus IngameController.PowerupDurationExtra, times
/// PowerupDurationExtraRate; getting one that is already on renews its time.
/// </summary>
public class PowerupController : SceneSingleton<PowerupController>
{
    public float shieldDuration = 5.0f;
    public float dashDuration = 3.0f;
    public float dashSpeedBonus = 10.0f;

    /// <summary>
    /// Keys of the power-ups' damage mitigators on the hero: before all others, so nothing else
    /// reacts to a hit they cancel.
    /// </summary>
    private const int ShieldMitigatorKey = int.MinValue;
    private const int DashMitigatorKey = int.MinValue + 1;

    private readonly Dictionary<Powerup.powerType, float> timeLeft = new Dictionary<Powerup.powerType, float>();
    private readonly Dictionary<Powerup.powerType, BattleEntity> poweredHero = new Dictionary<Powerup.powerType, BattleEntity>();

    public bool IsActive(Powerup.powerType type)
    {
        return timeLeft.ContainsKey(type);
    }

    public void SpawnPowerup(Powerup.powerType type)
    {
        if (!SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            return;
        }

        IngameController ingame = SceneSingletonRequireExisting<IngameController>.Instance;
        float duration = (BaseDuration(type) + ingame.PowerupDurationExtra) * ingame.PowerupDurationExtraRate;

        if (IsActive(type))
        {
            timeLeft[type] = Mathf.Max(timeLeft[type], duration);
            return;
        }

        BoostablePlayerCharacter hero = ingame.Player;
        if (hero == null)
        {
            return;
        }

        timeLeft[type] = duration;
        poweredHero[type] = hero;
        if (type == Powerup.powerType.shield)
        {
            hero.DamageMitigators[ShieldMitigatorKey] = CancelDamage;
        }
        else if (type == Powerup.powerType.dash)
        {
            hero.DamageMitigators[DashMitigatorKey] = CancelDamage;
            ingame.playerTarget.AddTemporarySpeedModifier(dashSpeedBonus);
            Carrier carrier = DashCarrier();
            if (carrier != null)
            {
                carrier.Activate();
            }
        }
    }

    void Update()
    {
        foreach (Powerup.powerType type in new List<Powerup.powerType>(timeLeft.Keys))
        {
            float left = timeLeft[type] - Time.deltaTime;
            if (left > 0.0f)
            {
                timeLeft[type] = left;
            }
            else
            {
                EndPowerup(type);
            }
        }
    }

    private void EndPowerup(Powerup.powerType type)
    {
        timeLeft.Remove(type);
        BattleEntity hero = poweredHero[type];
        poweredHero.Remove(type);

        if (type == Powerup.powerType.shield)
        {
            if (hero != null)
            {
                hero.DamageMitigators.Remove(ShieldMitigatorKey);
            }
        }
        else if (type == Powerup.powerType.dash)
        {
            if (hero != null)
            {
                hero.DamageMitigators.Remove(DashMitigatorKey);
            }
            if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
            {
                SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.AddTemporarySpeedModifier(-dashSpeedBonus);
            }
            Carrier carrier = DashCarrier();
            if (carrier != null)
            {
                carrier.Deactivate();
            }
        }
    }

    /// <summary>
    /// The carrier (a flier held by the run's CarrierController) that carries the hero through a
    /// dash, if the run has one.
    /// </summary>
    private static Carrier DashCarrier()
    {
        if (!SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            return null;
        }
        CarrierController carriers = SceneSingletonRequireExisting<IngameController>.Instance.carrierController;
        return carriers != null ? carriers.GetComponentInChildren<Carrier>(true) : null;
    }

    private float BaseDuration(Powerup.powerType type)
    {
        return type == Powerup.powerType.dash ? dashDuration : shieldDuration;
    }

    private static void CancelDamage(BattleEntity entity, ref int damage, BattleEntity fromEntity, BattleEntity.DamageSourceType sourceType)
    {
        damage = 0;
    }
}
