/// <summary>
/// The companion that catches the hero over a gap: it plays saverAnimation while carrying the hero
/// and flyingAnimation otherwise.
/// </summary>
public class GapSaver : FlyingCompanion
{
    public string saverAnimation;
    public string flyingAnimation;
}
