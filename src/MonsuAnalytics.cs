/*
 * A scene singleton that survives scene loads and wraps an AnalyticsController, turning game
 * actions into typed analytics events. Awake creates the controller, so the logging methods need
 * Awake or Initialise to have run first. Most methods attach a lazily cached user id. The PVE, PVP
 * and Endless methods pass prebuilt events straight through, and the IAP purchase and order
 * methods build their events without the user id.
 */
using Monsu.Analytics;

using System.Collections.Generic;
using Monsu.Analytics.Event;

class MonsuAnalytics : SceneSingleton<MonsuAnalytics> {

    /// <summary>
    /// Cache for UserId; it stays empty until first read.
    /// </summary>
    string userId;

    string UserId
    {
        get
        {
            // On first use the id is read from GameController. While the result is empty it is
            // re-read on every access.
            if(string.IsNullOrEmpty(userId))
            {
                userId = Singleton<GameController>.Instance.UserID.ToString();
            }

            return userId;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Keeps the analytics object alive across scene loads.
        DontDestroyOnLoad(gameObject);
        Initialise();
    }

    public AnalyticsController analyticsController { private set; get; }

    public void Initialise()
    {
        // Calling this again replaces the controller, discarding the earlier instance.
        analyticsController = new AnalyticsController();
    }

    public void CommonEvent(string eventId, bool isTutorial = false)
    {
        CommonEvent commonEvent = new CommonEvent(UserId, eventId, isTutorial);

        analyticsController.LogEvent(commonEvent);
    }

    public void PVEEvent(PVELevelEvent PVEEvent)
    {
        analyticsController.LogEvent(PVEEvent);
    }

    public void PVPEvent(PVPLevelEvent PVPEvent)
    {
        analyticsController.LogEvent(PVPEvent);
    }

    public void EndlessEvent(EndlessLevelEvent EndlessEvent)
    {
        analyticsController.LogEvent(EndlessEvent);
    }

    public void CardDeal(PurchaseType dealType, IEnumerable<string> cardsId)
    {
        // Only freeCardDeal counts as free. The deal type's enum name is also sent as a string.
        bool isFree = false;

        if(dealType == PurchaseType.freeCardDeal)
        {
            isFree = true;
        }

        LotteryCardEvent lotteryEvent = new LotteryCardEvent(cardsId, UserId, dealType.ToString(), isFree);

        analyticsController.LogEvent(lotteryEvent);
    }

    public void TaskEvent(string eventId, string taskType, string taskId, bool isTutorial = false)
    {
        TasksEvent taskEvent = new TasksEvent(taskId, taskType, UserId, eventId, isTutorial);

        analyticsController.LogEvent(taskEvent);
    }


    public void Consumable(ConsumableType consumable, string eventId)
    {
        bool isFree = false;

        // Only dashBoostConsumableFree is flagged as free.
        if(consumable == ConsumableType.dashBoostConsumableFree)
        {
            isFree = true;
        }

        ConsumablesEvent consumableEvent = new ConsumablesEvent(consumable, UserId, eventId, isFree);

        analyticsController.LogEvent(consumableEvent);
    }
    
    public void ClaimGift(bool withAD, List<ResourceContent> rewards)
    {
        ClaimGiftEvent claimGiftEvent = new ClaimGiftEvent(rewards, UserId, withAD);

        analyticsController.LogEvent(claimGiftEvent);
    }

    public void CardEvent(string cardId, bool isBoss, string eventId)
    {
        HandleCardEvent cardEvent = new HandleCardEvent(cardId, isBoss, UserId, eventId);

        analyticsController.LogEvent(cardEvent);
    }

    public void CurrencyModified(int gem, int coin, int heart, int point)
    {
        CurrencyModifiedEvent currencyModified = new CurrencyModifiedEvent(UserId, gem, coin, heart, point);

        analyticsController.LogEvent(currencyModified);
    }

    public void NonIAPPurchaseMade(Wallet.Currency currencyType, int currencyUsed, string noniapType, int noniapAmount = 1)
    {
        // The currency enum's name is sent as a string; the amount defaults to 1 item.
        IngamePurchaseEvent purchaseMadeEvent = new IngamePurchaseEvent(UserId, noniapType, noniapAmount, currencyType.ToString(), currencyUsed);

        analyticsController.LogEvent(purchaseMadeEvent);
    }
    public void IAPurchaseMade(PurchaseType iapType, Money moneyUsed, string iapCategorySpecifier, int purchaseSequenceNumber = 0)
    {
        // The sequence number defaults to 0 when the caller does not supply one.
        PurchaseEvent businessEvent = new PurchaseEvent(iapType.ToString(), iapCategorySpecifier, moneyUsed, purchaseSequenceNumber);

        analyticsController.LogEvent(businessEvent);
    }

    public void IAPOrderMake(PurchaseType iapType, decimal price, string vkOrder)
    {
        OrderRequestEvent orderMade = new OrderRequestEvent(iapType, price, vkOrder);

        analyticsController.LogEvent(orderMade);
    }

    public void IAPOrderDone(string vkOrder)
    {
        // Carries only the order identifier, while IAPOrderMake records the type and price.
        OrderDoneEvent orderDone = new OrderDoneEvent(vkOrder);

        analyticsController.LogEvent(orderDone);
    }
}
