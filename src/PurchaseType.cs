/// <summary>
/// Shop items. GameDataPurchase reads the values 60 to 79 as the PVP shop and 121 to 139 as the
/// match shop, so the items named here stay below 60.
/// </summary>
public enum PurchaseType
{
    gemSmall,
    gemMedium,
    gemBig,
    gemHuge,
    gemTremen,
    gemMax,
    gemDiscount1,
    gemDiscount2,
    coinOffer,
    coinOffer1,
    coinOffer2,
    coinOffer3,
    coinOffer4,
    strengthBundle,
    cardBundle,
    gemCoinBundle,
    revivePack1,
    revivePack2,
    revivePack3,
    freeCardDeal,
}
