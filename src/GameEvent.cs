/// <summary>
/// What can happen in the game, sent through EventController to whoever listens (achievements,
/// the in-run collector, the arena, level goals).
/// </summary>
public enum GameEvent
{
    Dummy,

    // The run
    RunStarted,
    RunDone,
    RunEnded,
    HundredMetersAchieved,
    MissionCompleted,
    FeverStartedEvent,

    // The player
    PlayerBounced,
    PlayerJumpedOnce,
    PlayerJumpedTwice,
    PlayerKilledWithShield,
    PlayerResurrected,

    // Kills
    StompableKilled,
    BeardyKilled,
    SpikeyKilled,
    ProjectileKilled,
    BuildingKilled,
    BossKilled,

    // Pick-ups
    CopperDiamondCollected,
    SilverDiamondCollected,
    GoldDiamondCollected,
    PowerupCollected,
    SpeedBoostPowerupCollected,
    MagnetPowerupCollected,
    InvinciblePowerupCollected,
    MagicBerryCollected,

    // Cards, bosses and the menus
    CardEffect,
    ReceiveNewCards,
    BossUpgradeMax,
    CoinsBought,
    ClaimDailyTask,
    ClassicModeNewRecord,
}
