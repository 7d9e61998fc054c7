using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the boosters of a run: one sleeping copy of each card's prefab under its owner, with the
/// run's booster modifiers applied. The hero's boosters that carry a customization are also listed
/// on the hero, so its carriers and savers wear it.
/// </summary>
public class BoosterController : MonoBehaviour
{
    /// <summary>
    /// prefabs are keyed by card id; modifiers may be null. forPlayer is true for the hero's
    /// boosters, false for the boss's.
    /// </summary>
    public List<Booster> InstantiateBoosters(GameObject owner, Dictionary<string, Booster> prefabs, IEnumerable<IGameModifier> modifiers, bool forPlayer)
    {
        List<Booster> boosters = new List<Booster>();
        BoostablePlayerCharacter hero = forPlayer ? owner.GetComponent<BoostablePlayerCharacter>() : null;

        foreach (KeyValuePair<string, Booster> prefab in prefabs)
        {
            Booster booster = Object.Instantiate(prefab.Value, owner.transform);
            booster.name = prefab.Value.name;
            booster.CardId = prefab.Key;

            if (modifiers != null)
            {
                foreach (IGameModifier modifier in modifiers)
                {
                    BoosterModifier boosterModifier = modifier as BoosterModifier;
                    if (boosterModifier != null)
                    {
                        boosterModifier.Apply(booster);
                    }
                }
            }

            if (hero != null && booster.customization != null)
            {
                hero.customizationBoosters.Add(booster);
            }

            boosters.Add(booster);
        }

        return boosters;
    }
}
