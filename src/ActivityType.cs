/// <summary>
/// Kind of operations activity.
/// </summary>
public enum ActivityType
{
    charge_fee_total,
    charge_best,
    gem_used_total,
}
