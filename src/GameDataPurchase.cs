/*
 * Builds the purchase catalogue. One dictionary keyed by PurchaseType holds non-IAP and IAP
 * entries, and a second one holds subscriptions. The constructor fills both from the "purchase"
 * table. It creates price entries first, then attaches content rows to them. LoadNewJson applies
 * optional JSON sections on top of that. The getters fetch entries by enum or by name string, and
 * several methods build filtered lists that are computed on first call and then reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using ObtaRa;
using Monsu.JSON;

public class GameDataPurchase
{
    public GameDataPurchase()
    {
        // These dictionaries must exist before any table loop, because the content loops look up
        // entries created by the earlier loops.
        purchaseData = new Dictionary<PurchaseType, PurchaseData>();
        subscriptData = new Dictionary<PurchaseType, SubscriptData>();
        //default
        GamePurchaseDefinitions def = ObtaRa.ConfigurationLoader.Load<GamePurchaseDefinitions>("purchase");
        for (int i = 0; i < def.非IAP计费点.Count; i++)
        {
            GamePurchaseDefinitions.GameNonIapDefinition nonIapDef = def.非IAP计费点[i];
            // Each non-IAP entry is created with no contents. Its reward contents are attached
            // later from a separate table section.
            purchaseData[nonIapDef.商品ID] = new NonIapPurchaseData(nonIapDef.商品ID.ToString(), nonIapDef.价格, nonIapDef.货币类型);
        }
        for (int i = 0; i < def.IAP计费点.Count; i++)
        {
            GamePurchaseDefinitions.GameIapDefinition iapDef = def.IAP计费点[i];
            // If a product ID appears in both the non-IAP and IAP sections, the IAP entry wins
            // because this loop runs second.
            purchaseData[iapDef.商品ID] = new IapPurchaseData(iapDef.商品ID.ToString(), iapDef.appleIapId, iapDef.googleIapId, iapDef.名字Key值, iapDef.商品图标);
        }
        // Content rows come after all price entries, so a row can reach any product. A product
        // with several rows collects them in table order.
        for (int i = 0; i < def.商品信息.Count; i++)
        {
            GamePurchaseDefinitions.GamePurchaseDefinition detailDef = def.商品信息[i];
            if (UtilityFunctions.IsNull(detailDef))
            {
                continue;
            }
            ResourceContent rc = new ResourceContent(detailDef.内容类型, detailDef.内容ID, detailDef.数量);
            if (purchaseData.ContainsKey(detailDef.商品ID))
            {
                purchaseData[detailDef.商品ID].contents.Add(rc);
            }
            else
            {
                // Content for a product with no price entry is dropped after this warning.
                Logger.Warning("no price found for purchase type: " + detailDef.商品ID.ToString());
            }
        }
        for (int i = 0; i < def.订阅类计费点.Count; i++)
        {
            GamePurchaseDefinitions.GameSubscription iapDef = def.订阅类计费点[i];
            subscriptData[iapDef.商品ID] = new SubscriptData(iapDef.商品ID.ToString(), iapDef.订阅时长);
        }
        // This pairs subscription content rows with the subscriptions created just above, in the
        // same way as the purchase content loop.
        for (int i = 0; i < def.订阅类商品信息.Count; i++)
        {
            GamePurchaseDefinitions.GamePurchaseDefinition detailDef = def.订阅类商品信息[i];
            if (detailDef == null)
            {
                continue;
            }
            ResourceContent rc = new ResourceContent(detailDef.内容类型, detailDef.内容ID, detailDef.数量);
            if (subscriptData.ContainsKey(detailDef.商品ID))
            {
                subscriptData[detailDef.商品ID].contents.Add(rc);
            }
            else
            {
                Logger.Warning("no subscription found for purchase type: " + detailDef.商品ID.ToString());
            }
        }
    }

    /// <summary>
    /// The sections run in a fixed order. Because LoadPurchase only fills products already in the
    /// catalogue, a new non-IAP item added by "prices" can receive contents from "purchaseDefs" in
    /// the same call. Any missing section leaves its data unchanged.
    /// </summary>
    public void LoadNewJson(JSONObject settingJson)
    {
        JSONArray array;
        if (settingJson.ContainsKey("prices"))
        {
            array = settingJson.GetArray("prices");
            LoadNonIap(array);
        }
        if (settingJson.ContainsKey("iap"))
        {
            array = settingJson.GetArray("iap");
            LoadIap(array);
        }
        if (settingJson.ContainsKey("purchaseDefs"))
        {
            array = settingJson.GetArray("purchaseDefs");
            LoadPurchase(array);
        }
        if (settingJson.ContainsKey("subscriptions"))
        {
            array = settingJson.GetArray("subscriptions");
            LoadSubscripts(array);
        }
    }

    /// <summary>
    /// Updates price and currency in place, which keeps contents loaded from the table. A name not
    /// in the catalogue adds a new non-IAP entry with no contents. Entries whose name or currency
    /// does not parse, or that name an IAP item, are skipped.
    /// </summary>
    void LoadNonIap(JSONArray nonIapArray)
    {
        for (int i = 0; i < nonIapArray.Length; i++)
        {
            JSONObject purchaseObj = nonIapArray[i].Obj;
            string name = purchaseObj.GetString("name");
            string currency = purchaseObj.GetString("currency");
            int price = (int)purchaseObj.GetNumber("price");
            bool isSuccess;
            // gemSmall is only the fallback value; isSuccess decides whether the entry is used.
            PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(name, out isSuccess, PurchaseType.gemSmall);
            if (!isSuccess)
                continue;
            Wallet.Currency purchaseCurreny = UtilityFunctions.StringToEnum<Wallet.Currency>(currency, out isSuccess, default(Wallet.Currency));
            if (!isSuccess)
                continue;
            NonIapPurchaseData nonIapPuchase;
            if (purchaseData.ContainsKey(purchaseType))
            {
                // An IAP item has no price of its own: it stays as it is.
                nonIapPuchase = purchaseData[purchaseType] as NonIapPurchaseData;
                if (nonIapPuchase == null)
                    continue;
                nonIapPuchase.currency = purchaseCurreny;
                nonIapPuchase.cost = price;
                // Stores the same object back; the changes are already applied to it in place.
                purchaseData[purchaseType] = nonIapPuchase;
            }
            else
            {
                //Default to put into it.
                purchaseData[purchaseType] = new NonIapPurchaseData(name, price, purchaseCurreny);
            }
        }
    }

    /// <summary>
    /// Only the name of existing IAP entries is updated. Store IDs and icons keep their table
    /// values. Unknown names, and names of non-IAP entries, are only logged.
    /// </summary>
    void LoadIap(JSONArray iapArray)
    {
        for (int i = 0; i < iapArray.Length; i++)
        {
            JSONObject purchaseObj = iapArray[i].Obj;
            string name = purchaseObj.GetString("name");
            bool isSuccess;
            PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(name, out isSuccess, PurchaseType.gemSmall);
            if (!isSuccess)
                continue;
            if (purchaseData.ContainsKey(purchaseType) && purchaseData[purchaseType] is IapPurchaseData)
            {
                IapPurchaseData iapPurchaseData = purchaseData[purchaseType] as IapPurchaseData;
                // The JSON name replaces the entry's name. That name is what
                // containsIAPPurchaseType compares against.
                iapPurchaseData.name = name;
                purchaseData[purchaseType] = iapPurchaseData;
            }
            else
            {
                Debug.LogWarning("Not Contains Type of" + name);
            }
        }
    }

    /// <summary>
    /// Replaces the whole contents list of known products, whether non-IAP or IAP. Names that do
    /// not parse, products not in the catalogue, and entries without "contents" are skipped.
    /// </summary>
    void LoadPurchase(JSONArray purchaseDefArray)
    {
        for (int i = 0; i < purchaseDefArray.Length; i++)
        {
            JSONObject purchaseObj = purchaseDefArray[i].Obj;
            string name = purchaseObj.GetString("name");
            bool isSuccess;
            PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(name, out isSuccess, PurchaseType.gemSmall);
            if (!isSuccess || !purchaseData.ContainsKey(purchaseType) || !purchaseObj.ContainsKey("contents"))
                continue;
            List<ResourceContent> contents = Utility.LoadResourceContents(purchaseObj.GetArray("contents"));
            // The list is stored as a copy of the parsed list.
            purchaseData[purchaseType].contents = new List<ResourceContent>(contents);
        }
    }

    void LoadSubscripts(JSONArray subscriptArray)
    {
        // Clearing first means subscriptions missing from the array are removed, not kept from the
        // table.
        subscriptData.Clear();
        for (int i = 0; i < subscriptArray.Length; i++)
        {
            JSONObject subObj = subscriptArray[i].Obj;
            string name = subObj.GetString("name");
            bool success;
            PurchaseType type = UtilityFunctions.StringToEnum<PurchaseType>(name, out success, PurchaseType.gemSmall);
            if (!success)
                continue;
            if (!subObj.ContainsKey("contents"))
            {
                continue;
            }
            // An entry without a "period" key still gets whatever GetNumber returns for it, cast
            // to int.
            var subdata = new SubscriptData(name, (int)subObj.GetNumber("period"));
            subdata.contents = Utility.LoadResourceContents(subObj.GetArray("contents"));
            // Dictionary.Add throws when the same subscription name appears twice in one array.
            subscriptData.Add(type, subdata);
        }
    }


    /// <summary>
    /// The as cast returns null when the entry is an IAP item. For example, asking this method for
    /// an IAP product gives null even though the product exists.
    /// </summary>
    public NonIapPurchaseData GetNonIapPurchaseForType(PurchaseType type)
    {
        if (purchaseData.ContainsKey(type))
        {
            return purchaseData[type] as NonIapPurchaseData;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The string overloads parse the name to PurchaseType and return null if it does not parse.
    /// Otherwise they defer to the enum overload.
    /// </summary>
    public NonIapPurchaseData GetNonIapPurchaseForType(string type)
    {
        bool isSuccess;
        PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(type, out isSuccess, PurchaseType.gemSmall);
        if (isSuccess)
            return GetNonIapPurchaseForType(purchaseType);
        else
            return null;
    }

    /// <summary>
    /// Returns null both for unknown types and for non-IAP entries.
    /// </summary>
    public IapPurchaseData GetIapPurchaseForType(PurchaseType type)
    {
        if (purchaseData.ContainsKey(type))
        {
            return purchaseData[type] as IapPurchaseData;
        }
        else
        {
            return null;
        }
    }
    public IapPurchaseData GetIapPurchaseForType(string type)
    {
        bool isSuccess;
        PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(type, out isSuccess, PurchaseType.gemSmall);
        if (isSuccess)
            return GetIapPurchaseForType(purchaseType);
        else
            return null;
    }

    /// <summary>
    /// Returns the entry whatever its subtype. Callers must check whether it is the IAP or non-IAP
    /// kind.
    /// </summary>
    public PurchaseData GetPurchaseDataForType(PurchaseType type)
    {
        if (purchaseData.ContainsKey(type))
        {
            return purchaseData[type];
        }
        else
        {
            return null;
        }
    }
    public PurchaseData GetPurchaseDataForType(string type)
    {
        bool isSuccess;
        PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(type, out isSuccess, PurchaseType.gemSmall);
        if (isSuccess)
            return GetPurchaseDataForType(purchaseType);
        else
            return null;

    }

    /// <summary>
    /// Subscriptions live in their own dictionary, so the purchase getters never return them.
    /// </summary>
    public SubscriptData GetSubscriptDataForType(PurchaseType type)
    {
        if (subscriptData.ContainsKey(type))
        {
            return subscriptData[type];
        }
        else
        {
            return null;
        }
    }
    public SubscriptData GetSubscriptDataForType(string type)
    {
        bool isSuccess;
        PurchaseType purchaseType = UtilityFunctions.StringToEnum<PurchaseType>(type, out isSuccess, PurchaseType.gemSmall);
        if (isSuccess)
            return GetSubscriptDataForType(purchaseType);
        else
            return null;
    }

    /// <summary>
    /// Builds the list once, in the fixed allItemShowInShop order. IAP items whose googleIapId is
    /// "NotShown" are left out; non-IAP items are listed. The list is cached and returned by reference.
    /// </summary>
    public List<PurchaseType> GetGemShopPurchases()
    {
        if (gemShopPurchases == null)
        {
            gemShopPurchases = new List<PurchaseType>();
            if (purchaseData != null)
            {
                for (int i = 0; i < allItemShowInShop.Count; i++)
                {
                    if (purchaseData.ContainsKey(allItemShowInShop[i]))
                    {
                        if ("NotShown".Equals((purchaseData[allItemShowInShop[i]] as IapPurchaseData)?.googleIapId))
                            continue;
                        gemShopPurchases.Add(allItemShowInShop[i]);
                    }
                }
            }
        }
        // These GameController checks run on every call, after the list is built or reused.
        if (!Singleton<GameController>.Instance.CanBuyCoinOffer1)
        {
            gemShopPurchases.Remove(PurchaseType.coinOffer1);
        }
        if (!Singleton<GameController>.Instance.CanBuyGemDiscount1)
        {
            gemShopPurchases.Remove(PurchaseType.gemDiscount1);
        }
        if (!Singleton<GameController>.Instance.CanBuyGemDiscount2)
        {
            gemShopPurchases.Remove(PurchaseType.gemDiscount2);
        }
        return gemShopPurchases;
    }

    /// <summary>
    /// Built once from the dictionary values, in the dictionary's enumeration order, keeping only
    /// IAP entries.
    /// </summary>
    public List<IapPurchaseData> GetAllIapPurchases()
    {
        if (iapPurchases == null)
        {
            iapPurchases = new List<IapPurchaseData>();
            if (UtilityFunctions.IsNull(purchaseData))
            {
                return iapPurchases;
            }
            foreach (var data in purchaseData.Values)
            {
                if (data is IapPurchaseData)
                {
                    iapPurchases.Add(data as IapPurchaseData);
                }
            }
        }
        return iapPurchases;
    }

    /// <summary>
    /// Selects keys whose underlying integer value lies from 60 through 79. The list is built on
    /// the first call and reused afterwards.
    /// </summary>
    public List<PurchaseType> GetPVPShopPurchase()
    {
        if (PVPShopPurchase == null)
        {
            PVPShopPurchase = new List<PurchaseType>();
            if (purchaseData != null)
            {
                PVPShopPurchase = (from r in purchaseData.Keys where (int)r >= 60 && (int)r < 80 select r).ToList();
            }
        }
        return PVPShopPurchase;
    }

    /// <summary>
    /// Selects integer values strictly between 120 and 140. For example, 120 is excluded and 121 is
    /// included. The list is built once.
    /// </summary>
    public List<PurchaseType> GetMatchShopPurchase()
    {
        if (MatchShopPurchase == null)
        {
            MatchShopPurchase = new List<PurchaseType>();
            if (purchaseData != null)
            {
                MatchShopPurchase = (from r in purchaseData.Keys where (int)r > 120 && (int)r < 140 select r).ToList();
            }
        }
        return MatchShopPurchase;
    }

    /// <summary>
    /// On first use it collects every product whose first content item has type REVIVE, in
    /// dictionary enumeration order. count then indexes that list. A negative or too large count
    /// gives null, and for an IAP revive pack the pair's data is null.
    /// </summary>
    public Pair<PurchaseType, NonIapPurchaseData> GetCostForRevive(int count)
    {
        if (revivePacks == null)
        {
            revivePacks = new List<PurchaseType>();
            if (UtilityFunctions.IsNull(purchaseData))
            {
                return null;
            }
            foreach (var pair in purchaseData)
            {
                // The Count check guards contents[0] for products with no contents.
                if (pair.Value.contents.Count > 0 && pair.Value.contents[0].type == ResourceType.REVIVE)
                {
                    revivePacks.Add(pair.Key);
                }
            }
        }
        if (count >= 0 && count < revivePacks.Count)
        {
            PurchaseType type = revivePacks[count];
            NonIapPurchaseData nonIapData = GetNonIapPurchaseForType(type);
            return Pair.Of(type, nonIapData);
        }
        return null;
    }

    /// <summary>
    /// Matches the enum's name against each IAP entry's name field. If no entry matches, it returns
    /// false. If one matches, it returns true unless that entry's googleIapId is "NotShown".
    /// </summary>
    public bool containsIAPPurchaseType(PurchaseType purchaseType)
    {
        List<IapPurchaseData> purchases = GetAllIapPurchases();
        string type = purchaseType.ToString();
        foreach (var iap in purchases)
        {
            if (type.Equals(iap.name))
            {
                return !iap.googleIapId.Equals("NotShown");
            }
        }
        return false;
    }

    /// <summary>
    /// Holds both NonIapPurchaseData and IapPurchaseData values. Callers tell them apart by type.
    /// </summary>
    private Dictionary<PurchaseType, PurchaseData> purchaseData;
    private Dictionary<PurchaseType, SubscriptData> subscriptData;
    /// <summary>
    /// These lists stay null until their getter first runs, and each getter then returns the same
    /// instance.
    /// </summary>
    private List<PurchaseType> gemShopPurchases;
    private List<PurchaseType> revivePacks;
    private List<PurchaseType> PVPShopPurchase;
    private List<PurchaseType> MatchShopPurchase;
    private List<IapPurchaseData> iapPurchases;

    /// <summary>
    /// Only the types listed here can appear in GetGemShopPurchases, and they appear in this order.
    /// </summary>
    private List<PurchaseType> allItemShowInShop = new List<PurchaseType>
    {
        PurchaseType.coinOffer1,
        PurchaseType.gemDiscount1,
        PurchaseType.strengthBundle,
        PurchaseType.cardBundle,
        PurchaseType.gemCoinBundle,
        PurchaseType.gemDiscount2,
        PurchaseType.gemSmall,
        PurchaseType.gemMedium,
        PurchaseType.gemBig,
        PurchaseType.gemHuge,
        PurchaseType.gemTremen,
        PurchaseType.gemMax,
        PurchaseType.coinOffer2,
        PurchaseType.coinOffer3,
        PurchaseType.coinOffer4
    };
}
