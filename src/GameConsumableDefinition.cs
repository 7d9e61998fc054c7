/*
 * Consumable configuration: a table of rows, each with a ConsumableType, purchase type, name and
 * description keys and a default icon. Initialize copies the rows into a dictionary keyed by
 * ConsumableType, and both lookup overloads and GetConsumables read that dictionary, so Initialize
 * must run first. The string overload converts the name with UtilityFunctions.StringToEnum and
 * returns null when conversion fails. The class also exposes shared constants: modifier names, a
 * card level bonus, a damage rate and a set of power types.
 */
using System;
using System.Collections.Generic;
using ObtaRa;
using UnityEngine;

[Serializable]
public class ConsumableDefinition
{
    public ConsumableType 类型;

    public PurchaseType 商品类型;

    public string nameKey;
    public string descKey;
    public Sprite 默认图标;
}

[Serializable]
public class ConsumableTable : DataTable<ConsumableDefinition>
{
}

[CreateAssetMenu(fileName = "consumables", menuName = "Monsu2/Consumables", order = 10)]
public class GameConsumableDefinition : ScriptableObject
{
    /// <summary>
    /// Static set holding only the dash power type.
    /// </summary>
    public static readonly HashSet<Powerup.powerType> MagnetBoostDisabledPowerupFliers = new HashSet<Powerup.powerType> {
        Powerup.powerType.dash,
    };

    #region modifier
    public const string StartDashBoostModifierName = "start_dash";
    public const string DeathDashBoostModifierName = "death_dash";
    public const string JuniorShieldModifierName = "junior_shield";
    public const string AttackBossModifierName = "attack_boss";

    /// <summary>
    /// Numeric modifier constants: a card level bonus of 1 and a damage rate of 0.05.
    /// </summary>
    public const int CardBoostLevelModifier = 1;
    public const float DamageRateModifier = 0.05f;
    #endregion

    [Table(typeof(ConsumableDefinition))]
    public ConsumableTable consumables;

    public readonly Dictionary<ConsumableType, ConsumableDefinition> ConsumableDefinitionDict = new Dictionary<ConsumableType, ConsumableDefinition>();

    /// <summary>
    /// Call once: Add throws on a repeated type, whether in the table or on a second call.
    /// </summary>
    public void Initialize()
    {
        foreach (ConsumableDefinition consumable in consumables)
            ConsumableDefinitionDict.Add(consumable.类型, consumable);
    }

    public ConsumableDefinition GetConsumableDefinition(ConsumableType type)
    {
        return ConsumableDefinitionDict.ContainsKey(type) ? ConsumableDefinitionDict[type] : null;
    }

    public ConsumableDefinition GetConsumableDefinition(string type)
    {
        bool suc;
        ConsumableType consumableType = UtilityFunctions.StringToEnum<ConsumableType>(type, out suc, ConsumableType.dashBoostConsumable, true);
        // When conversion fails, the fallback value passed in is not used and the result is null.
        return suc ? GetConsumableDefinition(consumableType) : null;
    }

    public List<ConsumableDefinition> GetConsumables()
    {
        var consumableDefinitionList = new List<ConsumableDefinition>();
        foreach (var c in ConsumableDefinitionDict.Values)
        {
            // Only types whose underlying value is below 10 are listed, in the dictionary's
            // enumeration order.
            if ((int) c.类型 < 10)
            {
                consumableDefinitionList.Add(c);
            }
        }
        return consumableDefinitionList;
    }
}
