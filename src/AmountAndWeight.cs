using System;

/// <summary>
/// An entry of a weighted loot amount list; GameDataLevel only names the type.
/// </summary>
[Serializable]
public class AmountAndWeight
{
}
