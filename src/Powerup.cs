/// <summary>
/// The power-ups a run gives, by kind.
/// </summary>
public class Powerup
{
    public enum powerType
    {
        dash,
        shield,
    }
}
