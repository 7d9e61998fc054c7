using UnityEngine;

/// <summary>
/// A card's effect in a run: the prefab of a card, copied onto the hero (or the boss) before the run
/// and woken when the run starts. A booster with a customization also dresses the carriers and
/// savers the hero calls.
/// </summary>
public class Booster : MonoBehaviour
{
    /// <summary>
    /// Put as a copy under each object the booster dresses; none for a booster that dresses nothing.
    /// </summary>
    public GameObject customization;

    /// <summary>
    /// The card this booster was made for.
    /// </summary>
    public string CardId { get; set; }

    /// <summary>
    /// Card levels the run's modifiers add to the card.
    /// </summary>
    public int LevelBonus { get; set; }

    public bool IsActive { get; private set; }

    /// <summary>
    /// Readies the prefab for copying: it is switched off, so a copy sleeps (no Awake, no Start)
    /// until Activate wakes it in the run.
    /// </summary>
    public void PreInstantiation()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        IsActive = true;
        gameObject.SetActive(true);
        StartSkills();
    }

    /// <summary>
    /// Gives the card's attributes at its level in this run to the skills under the booster and
    /// starts them: a companion starts running (its actions serve the hero, or the boss for one on
    /// the enemy side); an action outside a companion serves the entity the booster sits on.
    /// </summary>
    private void StartSkills()
    {
        CompanionAction[] actions = GetComponentsInChildren<CompanionAction>();
        if (actions.Length == 0 && GetComponentInChildren<FlyingCompanion>() == null)
        {
            return;
        }
        BattleEntity owner = transform.parent != null ? transform.parent.GetComponentInParent<BattleEntity>() : null;
        bool forBoss = owner is BossEntity;
        int level = LevelBonus + (forBoss ? 0 : Singleton<GameState>.Instance.GetCardLevel(CardId));
        if (forBoss)
        {
            foreach (Pair<CardDefinition, int> card in Singleton<GameController>.Instance.OpponentBossCards)
            {
                if (card.First.ID == CardId)
                {
                    level += card.Second;
                }
            }
        }
        float[] attributes = new float[3];
        for (int i = 0; i < attributes.Length; i++)
        {
            attributes[i] = Singleton<GameState>.Instance.CalculateCardAttribute(CardId, i, level, forBoss);
        }

        foreach (CompanionAction action in actions)
        {
            action.attributes = (float[])attributes.Clone();
        }
        foreach (FlyingCompanion companion in GetComponentsInChildren<FlyingCompanion>())
        {
            companion.primaryAttribute = attributes[0];
            if (owner != null)
            {
                companion.sidedWith = owner.sidedWith;
            }
            companion.StartRunning();
        }
        foreach (CompanionAction action in actions)
        {
            if (action.GetComponentInParent<FlyingCompanion>() == null)
            {
                action.Activate(owner);
            }
        }
    }

    /// <summary>
    /// Dresses target with a copy of the customization.
    /// </summary>
    public void setUpCustomization(GameObject target)
    {
        if (customization == null || target == null)
        {
            return;
        }

        GameObject dress = Object.Instantiate(customization, target.transform);
        dress.SetActive(true);
    }
}
