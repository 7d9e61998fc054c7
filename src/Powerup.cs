/// <summary>
/// Only the power-up kinds are named by the files here.
/// </summary>
public class Powerup
{
    public enum powerType
    {
        dash,
        shield,
    }
}
