/// <summary>
/// A snowball thrown at the boss; the boss arms it for the one hit it lands there.
/// </summary>
public class Snowball : DirectHitWeapon
{
}
