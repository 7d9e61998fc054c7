/// <summary>
/// Consumables. GameConsumableDefinition lists only values below 10 for sale, so the free
/// variant, which is granted and never sold, sits at 10.
/// </summary>
public enum ConsumableType
{
    dashBoostConsumable = 0,
    dashBoostConsumableFree = 10,
}
