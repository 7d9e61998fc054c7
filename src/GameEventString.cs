/// <summary>
/// The target strings of the card-effect events, set from the tasks asset (GameDataTasks) and sent
/// with GameEvent.CardEffect.
/// </summary>
public static class GameEventString
{
    public static string GorillaShake;
    public static string GreedyLionEat;
    public static string WitchSheep;
    public static string YetiFreeze;
    public static string BuffaloBeat;
    public static string HornetAttack;
    public static string TornadoAttack;
    public static string CatFillGap;
    public static string SpiderNetHitBoss;
}
