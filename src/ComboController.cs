using UnityEngine;

/// <summary>
/// Counts the hits dealt to the boss in a row; the combo ends when comboTimeout seconds pass
/// without a hit.
/// </summary>
public class ComboController : MonoBehaviour
{
    public float comboTimeout = 2.0f;

    private float timeSinceLastHit;

    public int Combo { get; private set; }

    public int BestCombo { get; private set; }

    /// <summary>
    /// Listens to the boss's damage (BattleEntity.OnDamageListeners).
    /// </summary>
    public void OnHit(BattleEntity entity, int damage, BattleEntity fromEntity, BattleEntity.DamageSourceType sourceType)
    {
        ++Combo;
        BestCombo = Mathf.Max(BestCombo, Combo);
        timeSinceLastHit = 0.0f;
    }

    void Update()
    {
        if (Combo == 0)
        {
            return;
        }

        timeSinceLastHit += Time.deltaTime;
        if (timeSinceLastHit > comboTimeout)
        {
            Combo = 0;
        }
    }
}
