using System;
using ObtaRa;
using UnityEngine;

/// <summary>
/// Shop tables: prices of items bought with game currency, app-store items, the contents of each
/// item, and subscriptions with their contents.
/// </summary>
[CreateAssetMenu(fileName = "purchase", menuName = "Monsu2/purchase", order = 7)]
public class GamePurchaseDefinitions : ScriptableObject
{
    [Table(typeof(GameNonIapDefinition))]
    public GameNonIapTable 非IAP计费点;

    [Table(typeof(GameIapDefinition))]
    public GameIapTable IAP计费点;

    [Table(typeof(GamePurchaseDefinition))]
    public GamePurchaseTable 商品信息;

    [Table(typeof(GameSubscription))]
    public GameSubscriptionTable 订阅类计费点;

    [Table(typeof(GamePurchaseDefinition))]
    public GamePurchaseTable 订阅类商品信息;

    [Serializable]
    public class GameNonIapDefinition
    {
        public PurchaseType 商品ID;
        public int 价格;
        public Wallet.Currency 货币类型;
    }

    [Serializable]
    public class GameNonIapTable : DataTable<GameNonIapDefinition>
    {
    }

    [Serializable]
    public class GameIapDefinition
    {
        public PurchaseType 商品ID;
        public string appleIapId;
        public string googleIapId;
        public string 名字Key值;
        public Sprite 商品图标;
    }

    [Serializable]
    public class GameIapTable : DataTable<GameIapDefinition>
    {
    }

    /// <summary>
    /// One content row of an item; several rows with the same 商品ID make up its contents.
    /// </summary>
    [Serializable]
    public class GamePurchaseDefinition
    {
        public PurchaseType 商品ID;
        public ResourceType 内容类型;
        public string 内容ID;
        public int 数量;
    }

    [Serializable]
    public class GamePurchaseTable : DataTable<GamePurchaseDefinition>
    {
    }

    [Serializable]
    public class GameSubscription
    {
        public PurchaseType 商品ID;
        public int 订阅时长;
    }

    [Serializable]
    public class GameSubscriptionTable : DataTable<GameSubscription>
    {
    }
}
