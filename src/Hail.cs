/// <summary>
/// A hailstone falling on the boss; the boss arms it for the one hit it lands there.
/// </summary>
public class Hail : DirectHitWeapon
{
}
