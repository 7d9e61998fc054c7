using System;
using System.Collections.Generic;

public class Wallet
{
	#region Types
	//Used as a measure of the wallet's currency type.
	public enum Currency
	{
		COINS=1073741825,
		GEMS=1073741826,
		POINTS=1073741827,
		LOLIPOPS=1073741828,
		CHAMPIONSHIPS=1073741829,
	}

	/// <summary>
	/// Called whenever the currency balance has been modified.
	/// </summary>
	/// <param name="currency">Which currency just had its balance changed.</param>
	/// <param name="newBalance">The current balance associated with the <paramref name="currency"/> type.</param>
	public delegate void WalletBalanceChanged(Currency currency, int newBalance);
	#endregion

	#region Variables
	public const string COIN_PURCHASE_AUDIO_PATH = "event:/ui/button_coins_purchased";
	public const string GEM_PURCHASE_AUDIO_PATH = "event:/ui/button_gems_purchased";
	public const string POINTS_PURCHASE_AUDIO_PATH = "event:/ui/button_gems_purchased";

	//Handles whenever a given wallet (this) is modified.
	public event WalletBalanceChanged WalletListeners;

	//Maps the balance of a currency to it's respective type.
	readonly Dictionary<Currency, GeminiObfuscatedInteger> balance = new Dictionary<Currency, GeminiObfuscatedInteger>();
	/// <summary>
	/// Per-boss fragment counts keyed by boss id.
	/// </summary>
	readonly Dictionary<string, int> frags = new Dictionary<string, int>();
	#endregion

	public Wallet() 
	{
		SetBalanceForCurrency(Currency.COINS, 0);
		SetBalanceForCurrency(Currency.GEMS, 0);
		SetBalanceForCurrency(Currency.POINTS, 0);
		SetBalanceForCurrency(Currency.LOLIPOPS, 0);
		SetBalanceForCurrency(Currency.CHAMPIONSHIPS, 0);
		SetFrags("anubis", 5);
	}

	/// <summary>
	/// Sets the type of <paramref name="currency"/> to exactly <paramref name="newBalance"/>
	/// </summary>
	/// <param name="currency">The wallet currency to set the balance of.</param>
	/// <param name="newBalance">The new balance of the currency type.</param>
	public void SetBalanceForCurrency(Currency currency, int newBalance)
	{
		balance[ currency ] = newBalance;
	}

	public void SetFrags(string bossId, int newFrags)
	{
		frags[bossId] = newFrags;
	}

	/// <summary>
	/// Gets the balance of the currency type specified by <paramref name="currency"/>
	/// </summary>
	/// <returns>The measure of the field in the wallet "balance".</returns>
	/// <param name="currency">The wallet currency to get the balance of.</param>
	public int GetBalanceForCurrency(Currency currency)
	{
		// Unset currencies read as zero.
		return balance.ContainsKey(currency) ? balance[currency] : 0;
	}

	public int GetFragsForBossId(string bossId)
	{
		return frags.ContainsKey(bossId) ? frags[bossId] : 0;
	}

	/// <summary>
	/// returns if <paramref name="currency"/> holds at least <paramref name="amount"/>
	/// </summary>
	/// <param name="currency">The wallet currency to check.</param>
	/// <param name="amount">the amount to check against the wallet's balance.</param>
	public bool CanAfford(Currency currency, int amount)
	{
		if(amount < 0)
		{
			DebugUtil.Warn("invalid argument amount : " + amount);
		}
		// A negative amount is only warned about and then always passes.
		return GetBalanceForCurrency(currency) >= amount;
	}

	/// <summary>
	/// Attempts to purchase an item, by checking if the wallet can afford it with <paramref name="currency"/>.
	/// In the case that the player can afford it, a callback is called that informs the caller of the amounts of coins and gems required.
	/// In the case that the player cannot afford it, a page is displayed to the player which indicates the shortage in coins or gems required, and the amount necessary to purchase it.
	/// </summary>
	/// <param name="currency">The wallet currency to attempt to purchase the item with.</param>
	/// <param name="cost">The cost of item in coins or gems?  (dependent upon <paramref name="currency"/>.</param>
	/// <param name="successCallback">A a callback that informs the caller of the amounts of coins and gems required to purchase the item.</param>
	/// <param name="coinCost">the base amount of coins required to purchase the item.  This will be appended if <paramref name="currency"/> is GEMS, and a prompt box for gems is displayed.</param>
	/// <param name="gemCost">the base amount of gems required to purchase the item.  This will be appended if <paramref name="currency"/> is COINS, and a prompt box for coins is displayed.</param>
	/// <param name="inGame">If set to <c>true</c> in game.</param>
	public void TryPurchaseItem(Currency currency, int cost, Action<int,int> successCallback, int coinCost = 0, int gemCost = 0, bool inGame = false)
	{
		if (CanAfford(currency, cost))
		{
			switch (currency)
			{
				case Currency.COINS:
					// The paying currency's cost is added to the base cost passed in, and the
					// caller is told the totals; no balance is changed here.
					coinCost += cost;
					break;
				case Currency.GEMS:
					gemCost += cost;
				break;
				default:
				break;
			}
			if(successCallback != null){
				successCallback(coinCost, gemCost);
			}
		}
		else if(currency.Equals(Currency.GEMS))
		{
			if (inGame) {
				if(UI_InGame.DoesInstanceExist) {
					UI_InGame.Instance.ShowNotEnoughGems();
				}
			}
			else {
				UIManage.Instance.promptBoxScript.LackGems();
			}
		}
		else if(currency.Equals(Currency.COINS))
		{
			// If player have gift tickets buy coins first
			if (Singleton<GameController>.Instance.CanBuyCoinsGift && GameDatas.purchases.containsIAPPurchaseType(PurchaseType.coinOffer)) {
				UIManage.Instance.OpenCoinsGiftView(successCallback, cost, coinCost, gemCost);
			}
			else {
				int totalCoinsInWallet = GetBalanceForCurrency(Currency.COINS);
				// The shortfall is converted to gems, rounded up; if the player confirms, the
				// purchase is retried in gems carrying the coins the wallet already holds.
				int missingCoins = cost - totalCoinsInWallet;
				int totalGemsRequired = GetExpenditure(missingCoins);
				coinCost += totalCoinsInWallet;
				UIManage.Instance.promptBoxScript.LackCoins(delegate(int gems) {
						// inGame is not passed on, so a gem shortage in the retry always shows the
						// menu prompt.
						// Only a retry the gems can pay is logged as a purchase.
						bool paidInGems = CanAfford(Currency.GEMS, gems);
						TryPurchaseItem(Currency.GEMS, gems, successCallback, coinCost, gemCost);
						if (paidInGems) {
							SceneSingleton<MonsuAnalytics>.Instance.NonIAPPurchaseMade(Wallet.Currency.GEMS, gems, "BuyCoins", missingCoins);
						}
					}, missingCoins, totalGemsRequired);
			}
		}
		else if(currency.Equals(Currency.POINTS))
		{
			var title = Translatable.GetTranslation("PromptBox.Title.LackPoints");
			var content = Translatable.GetTranslation("PromptBox.Content.LackPoints");
			var ok = Translatable.GetTranslation("UI.Common.OK");
			UIManage.Instance.promptBoxScript.Show(title, content, ok);
		}
		else if(currency.Equals(Currency.LOLIPOPS))
		{
			var title = Translatable.GetTranslation("PromptBox.Title.LackPoints");
			var content = Translatable.GetTranslation("PromptBox.Content.LackPoints");
			var ok = Translatable.GetTranslation("UI.Common.OK");
			UIManage.Instance.promptBoxScript.Show(title, content, ok);
		}
		else if(currency.Equals(Currency.CHAMPIONSHIPS))
		{
			var title = Translatable.GetTranslation("PromptBox.Title.LackChamps");
			var content = Translatable.GetTranslation("PromptBox.Content.LackChamps");
			var ok = Translatable.GetTranslation("UI.Common.OK");
			UIManage.Instance.promptBoxScript.Show(title, content, ok);
		}
	}

	/// <summary>
	/// Ceiling division of coins by coinsPerGem. Example: 250 coins at 100 per gem gives 3 gems. A
	/// coinsPerGem of zero throws.
	/// </summary>
	public int GetExpenditure(int amount) {
		if(amount < 0)
		{
			DebugUtil.Warn("invalid argument amount : " + amount);
		}
		int cost = amount/(int)GameDatas.configs.coinsPerGem;
		if (amount % (int)GameDatas.configs.coinsPerGem != 0) {
			cost++;
		}
		return cost;
	}

	/// <summary>
	/// Modifies the balance of <paramref name="currency"/> by adding <paramref name="amount"/> to the existing amount for that type.
	/// </summary>
	/// <param name="currency">The wallet currency to modify the balance of.</param>
	/// <param name="amount">The amount to add to the current measure of the field in the wallet "balance", associated with key <paramref name="currency"/>.</param>
	public void ModifyBalanceForCurrency(Currency currency, int amount, bool immediatePersistent = true)
	{
		// A zero change returns before listeners are notified.
		if(amount == 0)
		{
			return;
		}
		int curBalance = GetBalanceForCurrency(currency);
		int newBalance = curBalance + amount;
		// The balance never goes below zero; an overdraw spends everything left.
		if(newBalance < 0)
		{
			newBalance = 0;
			amount = -curBalance;
		}
		// Listeners get the clamped balance after it is stored. immediatePersistent is not read
		// here.
		SetBalanceForCurrency(currency, newBalance); 
		if(WalletListeners != null)
		{
			WalletListeners(currency, newBalance);
		}
	}

	/// <summary>
	/// Utility function that maps a given ResourceType to a Wallet.Currency type.
	/// </summary>
	/// <returns>The associated Wallet.Currency type.</returns>
	/// <param name="type">The ResourceType.</param>
	public static Currency ResourceTypeToWalletCurrency(ResourceType type)
	{
		switch(type)
		{
		case ResourceType.GEMS:
			return Wallet.Currency.GEMS;
		case ResourceType.POINTS:
			return Wallet.Currency.POINTS;
		case ResourceType.LOLIPOPS:
			return Wallet.Currency.LOLIPOPS;
		case ResourceType.CHAMPIONSHIPS:
			return Wallet.Currency.CHAMPIONSHIPS;
		// Every other resource type, coins included, maps to coins.
		default:
			return Wallet.Currency.COINS;
		}
	}
}
