/// <summary>
/// Kinds of reward and cost a ResourceContent names; the JSON tables and server settings give them
/// by name. The wallet currencies keep the values of Wallet.Currency.
/// </summary>
public enum ResourceType
{
    Player,
    Apple,
    COINS = 1073741825,
    GEMS = 1073741826,
    POINTS = 1073741827,
    LOLIPOPS = 1073741828,
    CHAMPIONSHIPS = 1073741829,
    HEARTS,
    CARDS,
    COMMON_CARD,
    RARE_CARD,
    EPIC_CARD,
    JDCARD,
    REVIVE,
}
