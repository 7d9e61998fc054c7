/*
 * Holds the player's client-side state as a singleton. This covers wallet balances, heart tickets,
 * owned cards, bosses, avatars and characters, selected cards, sign-in state and the handlers for
 * each game mode and shop. The constructor builds every sub-manager in InitializeNewState before
 * LoadData runs, so all managers exist before any server data arrives. LoadDataFromJson takes a
 * server response and hands each present key to a loader; most loaders clear the matching manager
 * and refill it, and keys that are absent leave earlier state untouched. Unclaimed tasks and mail
 * raise NeedResetRedPoint, which triggers a red-point refresh at the end of the load.
 */
using System;
using System.Collections.Generic;

using Monsu.JSON;
using UnityEngine;


public class GameState : Singleton<GameState>
{
	/// <summary>
	/// Order matters here: InitializeNewState creates every manager and list that the loaders and
	/// property getters later dereference.
	/// </summary>
	public GameState()
	{
		InitializeNewState();
		LoadData();
	}

    public bool needReinitializeCardView;

    public void LoadData() {
    }
	
    public int BestRunningDistance { get; set; }
    public int BestScore { get; set; }
	
	/// <summary>
	/// Heart storage that regenerates over time; InitializeGameTickets recreates it and
	/// LoadMiscData fills it from the "hearts" and "heartTime" fields.
	/// </summary>
	public RegeneratingStorage GameTickets{ get; private set; }
	
	/// <summary>
	/// Card ids picked for a normal run; SelectCard keeps this list free of duplicates and of cards
	/// whose level in cardManage is 0.
	/// </summary>
	public List<string> CurrentCards { get; private set; }
	/// <summary>
	/// Card ids of the boss (PvP) lineup, kept by SelectBossCard under the same rules as
	/// CurrentCards and rebuilt from "pvpCards" in LoadPvPState.
	/// </summary>
	public List<string> CurrentBossCards { get; private set; }
    public AvatarManager OwnedAvatar { get; private set; }
	
	/// <summary>
	/// Starts as the id of the first entry in CharacterDefinitionsList; SelectCharacter changes it
	/// only for characters with a level above 0, while SetCurrentCharacter sets it without any
	/// check.
	/// </summary>
	public int CurrentCharacter { get { return currentCharacter; } }
    private int currentCharacter;
    
    public CharacterManager OwnedCharacters { get; private set; }
	
	public ConsumablesStorage Consumables{ get; private set; }
	
    public bool ShowedMailPoint { get; set; }

    /// <summary>
    /// Each Show flag is set to true only by LoadTaskUnclaimEntry, which is also the only place its
    /// id list grows; this class resets them only in InitializeNewState.
    /// </summary>
    public bool ShowUnclaimMainTask { get; set; }
    public List<string> UnclaimMainTaskIds { get; set; }

    public bool ShowUnclaimDailyTask { get; set; }
    public List<string> UnclaimDailyTaskIds { get; set; }

    public bool ShowUnclaimAchievement { get; set; }
    public List<string> UnclaimAchievementIds { get; set; }

    /// <summary>
    /// Set from the "mails" field of a response, which may be an array or a count.
    /// </summary>
    public bool ShowUnclaimMail { get; set; }

    /// <summary>
    /// Only ever set to true in this class; once raised, each later LoadDataFromJson call ends with
    /// a red-point refresh.
    /// </summary>
    public bool NeedResetRedPoint { get; set; }

    public Wallet Wallet { get; private set; }

    /// <summary>
    /// Snapshots the gem, coin and point balances plus the current heart count and passes them to
    /// the analytics scene singleton; hearts go third in that call, before points.
    /// </summary>
    public void SendMiscDataAnalyticDatas() {
        int gemsCount = Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS);
        int coinsCount = Wallet.GetBalanceForCurrency(Wallet.Currency.COINS);
        int points = Wallet.GetBalanceForCurrency(Wallet.Currency.POINTS);
        int heartCount = GameTickets.GetCurrentAmountInStorage();
        SceneSingleton<MonsuAnalytics>.Instance.CurrencyModified(gemsCount, coinsCount, heartCount, points);
    }
    
    public MissionManager MissionStatus { get; private set; }
    
    public CompleteBoxManager MissionChests { get; private set; }

    /// <summary>
    /// 活动
    /// </summary>
    public ActivityHandle ActivityHandle { get; private set; }

    /// <summary>
    /// PVE
    /// </summary>
    public PVEHandler pveHandler { get; private set; }

    public ClassicHandler classicHandler { get; private set; }
    public MatchHandler matchHandler { get; private set; }

    /// <summary>
    /// 卡片升级
    /// </summary>
    public CardUpLvHandle cardUpLvHandle { get; private set; }
    /// <summary>
    /// 月度会员卡
    /// </summary>
    public MonthCardHandler monthCardHandler { get; private set; }

    public CardManage cardManage { get; private set; }
    public BossManage bossManage { get; private set; }

    public EventFlagsHolder EventFlags { get; private set; }

    /// <summary>
    /// Falls back to false while EventFlags is null; this getter asks about the "61" event key, and
    /// the gem variant below asks about "61s".
    /// </summary>
    public bool isChildrensDayEventActive {
        get {
            return EventFlags != null ?
                EventFlags.IsEventActive("61") :
                false;
        }
    }

    public bool isChildrensDayGemEventActive {
        get {
            return EventFlags != null ?
                EventFlags.IsEventActive("61s") :
                false;
        }
    }

    /// <summary>
    /// Returns default(DateTime), which is DateTime.MinValue, when no flag holder exists.
    /// </summary>
    public DateTime ChildrensDayGiftEndTime {
        get {
            return EventFlags != null ?
                EventFlags.GetEventEndTime("61") :
                default(DateTime);
        }
    }

    /// <summary>
    /// True whenever the modifier controller returns any non-null result for the booster tag, even
    /// an empty collection.
    /// </summary>
    public bool isCardsLevelModifierEnabled {
        get {
            var boosterModifiers = GameController.Instance.ModifierController.GetModifiers(BoosterModifier.tag);
            return boosterModifiers != null;
        }
    }

    public int GetCardLevel(string card) {
        return cardManage.GetCardLevel(card);
    }

    public int GetCardsMaxLevel() {
        return GameDatas.cards.MaxCardLevel;
    }

    /// <summary>
    /// id : Sring 卡片id
	/// cardAttr :Int cards表中关于属性的属性 如1,2
    /// </summary>
    public float CalculateCardAttribute(string id, int cardAttr, int cardLv, bool isBoss = false) {
        //卡牌等级未设置 或者 卡牌属性为“空” 
        if (cardLv < 0) {
            // A negative cardLv means "use the owned level", so passing -1 for a card owned at
            // level 3 computes the level-3 value.
            cardLv = GetCardLevel(id);
        }
        // Level 0 (not owned) or a negative attribute index yields 0f, and so does an id with no
        // card definition.
        if (cardLv > 0 && cardAttr >= 0) {
            CardDefinition cardDef = CardDefinitions.GetDefinitionForCardId(id);
            if (cardDef != null) {
                return cardDef.GetAttribute(cardAttr, cardLv, isBoss);
            }
        }
        return 0f;
    }

    /// <summary>
    /// Returns the 主动技能 field of the card's definition.
    /// </summary>
    public bool GetIsActiveSkill(string id) {
        CardDefinition cardDef = CardDefinitions.GetDefinitionForCardId(id);
        return cardDef.主动技能;
    }

    /// <summary>
    /// Locked skills give 0. Otherwise the value is indexed by how many levels the character stands
    /// above the base level of the skill's unlock grade, and the index is capped at the last entry
    /// of values.
    /// </summary>
    public float GetCharacterSkillValue(CharacterDefinition.Skill skillDef, int charLevel, int charGrade) {
        if (!skillDef.IsLocked(charGrade)) {
            // Example: base level 10 with five values gives index 2 at charLevel 12, index 4
            // (capped) at charLevel 30, and -2 at charLevel 8, which falls through to 0.
            int index = Mathf.Min(skillDef.values.Length - 1,
                                      charLevel - GameDatas.configs.GetCharacterLevelBase(skillDef.unlockGrade));
            if (index >= 0)
                return skillDef.values[index];
        }
        return 0f;
    }

    /// <summary>
    /// Sums every skill of GameController's selected character whose effect has the given type,
    /// using that character's level and grade from OwnedCharacters. It then multiplies by 0.01, so
    /// two matching skills worth 5 and 10 return 0.15.
    /// </summary>
    public float GetTotalAddup(SkillEffectDefinition.EffectType type) {
        float result = 0;
        CharacterDefinition characterDef = GameController.Instance.SelectedCharacter;
        foreach (var skillDef in characterDef.skills) {
            SkillEffectDefinition effect = SkillEffectDefinitions.GetDefinitionForId(skillDef.effectId);
            if (effect.type == type) {
                int charLevel = OwnedCharacters.GetCharacterLevel(characterDef.id);
                int charGrade = OwnedCharacters.GetCharacterGrade(characterDef.id);
                result += GetCharacterSkillValue(skillDef, charLevel, charGrade);
            }
        }
        return result * 0.01f;
    }

    public CardSlotManager CardSlotManager { get; private set; }
        
    public CardDealHandler CardDealer { get; private set; }

    /// <summary>
    /// 购物模块
    /// </summary>
    public ShoppingHandler ShoppingCart { get; private set; }

    /// <summary>
    /// 抢夺模块
    /// </summary>
    public ArenaHandler ArenaOffice { get; private set; }

    /// <summary>
    /// A response without "keys" leaves existing unlocks alone, while an empty array clears them
    /// all. Friend ids are grouped per card id before being handed to CardSlotManager. Example:
    /// entries (c1,f1), (c1,f2), (c2,f3) give c1→[f1,f2] and c2→[f3].
    /// </summary>
    public void UpdateSlotUnlocks(JSONObject response) {
        if (!response.ContainsKey("keys"))
            return;

        CardSlotManager.ClearAllUnlocks();

        var cardKeyMapping = new Dictionary<string, List<string>>();
        var cardKeysArray = response.GetArray("keys");
        foreach (var cardKeyEntry in cardKeysArray) {
            JSONObject card = cardKeyEntry.Obj;
            string cardId = card.GetString("cardId");
            string friendId = card.GetString("friendId");

            if (!cardKeyMapping.ContainsKey(cardId))
                cardKeyMapping[cardId] = new List<string>();

            cardKeyMapping[cardId].Add(friendId);
        }

        foreach (var pair in cardKeyMapping)
            CardSlotManager.SetUnlocks(pair.Key, pair.Value);
    }

    /// <summary>
    /// Clears missions, the equipped card and the normal-run selection; boss cards, wallet and
    /// owned items stay as they are.
    /// </summary>
    public void Reset() {
        MissionStatus.Reset();

        EquippedCard = string.Empty;
        CurrentCards.Clear();
    }

    public void LoadDataFromJson(JSONObject response) {

        // The player's id (the profile answer's), set before anything else is loaded.
        if (response.ContainsKey("userId")) {
            GameController.Instance.UserID = (int)response.GetNumber("userId");
        }

        // LoadCardDealData looks up "gameState" itself, and LoadOwnedAvatars checks its own
        // "avatars" key, so both are called unconditionally.
        LoadCardDealData(response);

        if (response.ContainsKey("ownedConsumables")) {
            LoadOwnedConsumables(response.GetArray("ownedConsumables"));
        }

        LoadOwnedAvatars(response);

        // Bosses and cards are replaced only when their key is present.
        if (response.ContainsKey("ownedBosses")) {
            LoadOwnedBosses(response.GetArray("ownedBosses"));
        }

        // Owned cards must be loaded before "gameState", because SelectBossCard in LoadPvPState
        // rejects any card whose level in cardManage is 0.
        if (response.ContainsKey("ownedCards")) {
            LoadOwnedCards(response.GetArray("ownedCards"));
        }

        // The same gameState object feeds both the PvP selections and the wallet and heart
        // balances.
        if (response.ContainsKey("gameState")) {
            var gameState = response.GetObject("gameState");
            LoadPvPState(gameState);
            LoadMiscData(gameState);
        }

        if (response.ContainsKey("notices")) {
            mailHandle.LoadNotice(response.GetArray("notices"));
        }

        if (response.ContainsKey("stageData")) {
            LoadPveProgress(response.GetArray("stageData"));
        }

        if (response.ContainsKey("chestStatus")) {
            LoadPVEChestStatus(response.GetObject("chestStatus"));
        }

        if (response.ContainsKey("dailyGiftData")) {
            this.dailyGiftHandle.LoadServerData(response.GetObject("dailyGiftData"));
        }

        if (response.ContainsKey("taskUnclaimEntry")) {
            LoadTaskUnclaimEntry(response.GetObject("taskUnclaimEntry"));
        }

        // "mails" may hold an array or a plain number. When the array read gives a null-like
        // value, the field is read as a count instead. Either way, a positive size shows the mail
        // badge.
        if (response.ContainsKey("mails")) {
            JSONArray mailContent = response.GetArray("mails");
            if (!UtilityFunctions.IsNull(mailContent)) {
                ShowUnclaimMail = mailContent.Length > 0;
            }
            else {
                var mailCount = response.GetNumber("mails");
                ShowUnclaimMail = mailCount > 0;
            }

            if (ShowUnclaimMail)
            {
                NeedResetRedPoint = true;
            }
		}

        // NeedResetRedPoint may have been raised here by mail or earlier by LoadTaskUnclaimEntry,
        // so the refresh runs once per load after both sources are read.
        if (NeedResetRedPoint)
        {
            Utility.RefreshRedPoint();
        }

        // Event flags are loaded after the red-point refresh, so the event getters above see the
        // new flags only after this line.
        if (response.ContainsKey("events"))
            EventFlags.LoadFromJson(response.GetArray("events"));

        if (response.ContainsKey("signinData")) {
            LoadSigninState(response.GetObject("signinData"));
        }

    #region "load ad informations"
        if (response.ContainsKey("advertisements")) {
            AdvertisementManager.Instance.loadData(response.GetArray("advertisements"));
        }
    #endregion
    }

    #region "解析数据到本地" 

    /// <summary>
    /// Merges three server id lists into the matching Unclaim lists and skips ids already present.
    /// A Show flag turns true only when at least one new id is added, so a list holding only known
    /// ids leaves its flag as it was.
    /// </summary>
    protected void LoadTaskUnclaimEntry(JSONObject unclaimObject) {
        if (unclaimObject == null) {
            return;
        }
        if (unclaimObject.ContainsKey("unclaimMainTaskList")) {
            JSONArray mainArray = unclaimObject.GetArray("unclaimMainTaskList");
            foreach (var task in mainArray) {
                var taskId = task.Str;
                if (UnclaimMainTaskIds.Contains(taskId)) {
                    continue;
                }
                UnclaimMainTaskIds.Add(task.Str);
                ShowUnclaimMainTask = true;
            }
        }

        if (unclaimObject.ContainsKey("unclaimDailyTaskList")) {
            JSONArray dailyArray = unclaimObject.GetArray("unclaimDailyTaskList");
            foreach (var task in dailyArray) {
                var taskId = task.Str;
                if (UnclaimDailyTaskIds.Contains(taskId)) {
                    continue;
                }
                UnclaimDailyTaskIds.Add(task.Str);
                ShowUnclaimDailyTask = true;
            }
        }

        if (unclaimObject.ContainsKey("unclaimAchievementList")) {
            JSONArray achievementArray = unclaimObject.GetArray("unclaimAchievementList");
            foreach (var task in achievementArray) {
                var taskId = task.Str;
                if (UnclaimAchievementIds.Contains(taskId)) {
                    continue;
                }
                UnclaimAchievementIds.Add(task.Str);
                ShowUnclaimAchievement = true;
            }
        }
        // Checks the flags' current values, not just this call's additions, so a flag raised by an
        // earlier load raises NeedResetRedPoint again.
        if (ShowUnclaimDailyTask || ShowUnclaimMainTask || ShowUnclaimAchievement) {
            NeedResetRedPoint = true;
        }
    }

    /// <summary>
    /// 解析服务器数据并加载
    /// </summary>
    /// <param name="ownedConsumablesArray"></param>
    protected void LoadOwnedConsumables(JSONArray ownedConsumablesArray) {
        if (UtilityFunctions.IsNull(ownedConsumablesArray))
            return;

        // The whole consumable inventory is cleared first, so any type missing from the array ends
        // with whatever count ClearOwnedConsumables leaves.
        Consumables.ClearOwnedConsumables();

        foreach (var consumableEntry in ownedConsumablesArray) {
            JSONObject consumable = consumableEntry.Obj;
            int count = (int)consumable.GetNumber("amount");
            string typeString = consumable.GetString("type");
            bool conversionSuccess;
            // Unknown type strings are logged and skipped while the other entries still load;
            // dashBoostConsumable is only the fallback value handed to the converter.
            ConsumableType type = UtilityFunctions.StringToEnum<ConsumableType>(typeString, out conversionSuccess, ConsumableType.dashBoostConsumable, true);
            if (!conversionSuccess) {
                Logger.Error("Received resource of unknown type: " + typeString, false);
                continue;
            }
            Consumables.SetConsumableCount(type, count);
        }
    }
    protected void LoadOwnedAvatars(JSONObject response) {
        if (response.ContainsKey("avatars")) {
            // Avatars are replaced only when the "avatars" key exists; each entry is a bare avatar
            // id string.
            OwnedAvatar.ClearAvatars();
            foreach (var avatarEntry in response.GetArray("avatars")) {
                var avatarId = avatarEntry.Str;
                OwnedAvatar.AddAvatar(avatarId);
            }
        }
    }

    protected void LoadOwnedBosses(JSONArray ownedBosses) {
        if (UtilityFunctions.IsNull(ownedBosses))
            return;

        // Clears bosses before adding; each entry supplies a boss id, a level and a fragment
        // count.
        bossManage.InitBoss();
        for (int i = 0; i < ownedBosses.Length; i++) {
            string bossId = ownedBosses[i].Obj.GetString("bossId");
            int bossLv = (int)ownedBosses[i].Obj.GetNumber("level");
            int bossFrags = (int)ownedBosses[i].Obj.GetNumber("frags");
            bossManage.AddBoss(bossId, bossLv, bossFrags);
        }
    }

    protected void LoadOwnedCards(JSONArray ownedCards) {
        if (UtilityFunctions.IsNull(ownedCards))
            return;

        // Clears cards before adding; each entry supplies id, level, fragment amount and its
        // slot_open flag.
        cardManage.InitCard();
        for (int i = 0; i < ownedCards.Length; i++) {
            string cardId = ownedCards[i].Obj.GetString("id");
            int cardLv = (int)ownedCards[i].Obj.GetNumber("level");
            int cardFrags = (int)ownedCards[i].Obj.GetNumber("amount");
            bool unlockState = ownedCards[i].Obj.GetBoolean("slot_open");
            cardManage.AddCard(cardId, cardLv, cardFrags, unlockState);
        }
    }
	
    /// <summary>
    /// Reads the last stamina purchase time and today's purchase count from "gameState" into
    /// ShoppingCart.
    /// </summary>
    protected void LoadStaminaPurchaseData(JSONObject response) {
        if (response.ContainsKey("gameState")) {
            JSONObject gameState = response.GetObject("gameState");
            string stamBuyTimeString = gameState.GetString("strengthBuyDate");
            ShoppingCart.SetLastStaminaBuyTime(stamBuyTimeString);

            int buyTimesToday = (int)gameState.GetNumber("strengthBuyTimes");
            ShoppingCart.setCurrentStaminaBuys(buyTimesToday);
        }
    }

    /// <summary>
    /// Gem, coin, point and lolipop balances are read under keys equal to the currency enum names.
    /// Championships are read only if their key is present, so a missing key keeps the old
    /// championship balance. Hearts and their timestamp then go to GameTickets, and the top bar is
    /// redrawn.
    /// </summary>
    protected void LoadMiscData(JSONObject gameData) {
        if (UtilityFunctions.IsNull(gameData))
            return;

        int gems = (int)gameData.GetNumber(Wallet.Currency.GEMS.ToString());
        Wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, gems);
        int coins = (int)gameData.GetNumber(Wallet.Currency.COINS.ToString());
        Wallet.SetBalanceForCurrency(Wallet.Currency.COINS, coins);
        int points = (int)gameData.GetNumber(Wallet.Currency.POINTS.ToString());
        Wallet.SetBalanceForCurrency(Wallet.Currency.POINTS, points);
        int lolipops = (int)gameData.GetNumber(Wallet.Currency.LOLIPOPS.ToString());
        Wallet.SetBalanceForCurrency(Wallet.Currency.LOLIPOPS, lolipops);

        if (gameData.ContainsKey(Wallet.Currency.CHAMPIONSHIPS.ToString())) {
            int cps = (int)gameData.GetNumber(Wallet.Currency.CHAMPIONSHIPS.ToString());
            Wallet.SetBalanceForCurrency(Wallet.Currency.CHAMPIONSHIPS, cps);
        }

        int hearts = (int)gameData.GetNumber("hearts");
        string heartTime = gameData.GetString("heartTime");
        GameTickets.SetData(heartTime, hearts);

        Utility.RefreshTopBar();
    }

    /// <summary>
    /// Copies the remaining coin, gem-1 and gem-2 deal counts and their last deal times from
    /// "gameState" into CardDealer.
    /// </summary>
    protected void LoadCardDealData(JSONObject response) {
        if ( response.ContainsKey("gameState")) {
            JSONObject gameState = response.GetObject("gameState");
            int restCoinDealsCount = (int)gameState.GetNumber("restCoinDeal");
            CardDealer.SetRestCoinDeals(restCoinDealsCount);
            
			string lastCoinDealTimeString = gameState.GetString("lastCoinDealTime");
            CardDealer.SetLastCoinDealTime(lastCoinDealTimeString);

            int restGemDealsCount1 = (int)gameState.GetNumber("restGem1Deal");
            int restGemDealsCount2 = (int)gameState.GetNumber("restGem2Deal");
            CardDealer.SetRestGem1Deals(restGemDealsCount1);
            CardDealer.SetRestGem2Deals(restGemDealsCount2);

            string lastGemDealTimeString1 = gameState.GetString("lastGem1DealTime");
            string lastGemDealTimeString2 = gameState.GetString("lastGem2DealTime");
            CardDealer.SetLastGemDeal1Time(lastGemDealTimeString1);
            CardDealer.SetLastGemDeal2Time(lastGemDealTimeString2);
        }
    }

    /// <summary>
    /// 解析pvp刷新次数
    /// </summary>
    private void LoadPvPState(JSONObject gameData) {
        if (UtilityFunctions.IsNull(gameData)) {
            return;
        }

        // "pvpBoss" is a comma-separated list, and only its first id is equipped.
        if (gameData.ContainsKey("pvpBoss")) {
            string bossesString = gameData.GetString("pvpBoss");
            
            if ( !string.IsNullOrEmpty(bossesString)) {
                string[] bossSplits = bossesString.Split(',');
                bossManage.EquipBoss(bossSplits[0]);
            }
        }

        // First unselects every card in GameController's selected boss cards, then re-selects from
        // "pvpCards". Entries are ';'-separated, each a ','-separated record whose first field is
        // the card id, so "a,3;b,1" selects a and b.
        if (gameData.ContainsKey("pvpCards")) {
			List<CardDefinition> selectedBossCard = GameController.Instance.SelectedBossCards;
			foreach (CardDefinition card in selectedBossCard)
            {
				UnselectBossCard(card.ID);
            }
            string cardsString = gameData.GetString("pvpCards");
            
            if ( !string.IsNullOrEmpty(cardsString)) {
                string[] cardSplits = cardsString.Split(';');
                for (int i = 0; i < cardSplits.Length; ++i) {
                    string[] innerSplits = cardSplits[i].Split(',');
                    string cardId = innerSplits[0];
                    SelectBossCard(cardId);
                }
            }
        }

        if (gameData.ContainsKey("pvpRefreshs")) {
            ArenaOffice.CurrentRefreshCount = (int)gameData.GetNumber("pvpRefreshs");
        }
        // Resets the refresh count to 0 when the last refresh lies before midnight of
        // TimeManager's current day. Example: last refresh yesterday at 23:00 and now 09:00 gives
        // a positive span from midnight, so the count resets. An unparseable time changes nothing.
        if (gameData.ContainsKey("pvpLastRefresh")) {
            string lastRefreshString = gameData.GetString("pvpLastRefresh");
            DateTime lastRefreshTime;
            if (DateTime.TryParse(lastRefreshString, out lastRefreshTime)) {
                DateTime currentTime = TimeManager.Instance.GetCurrentTime();
                if ((new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0)
                    .Subtract(lastRefreshTime)).TotalSeconds > 0) {
                    ArenaOffice.CurrentRefreshCount = 0;
                }
            }
        }
    }

    /// <summary>
    /// 解析pve关卡信息
    /// </summary>
    private void LoadPveProgress(JSONArray stageData) {
        if (UtilityFunctions.IsNull(stageData)) {
            return;
        }
        pveHandler.ClearDatas();
        foreach (JSONValue stage in stageData) {
            string stageId = stage.Obj.GetString("stageId");
            int stageStars = (int)stage.Obj.GetNumber("stars");
            int dailyTimes = (int)stage.Obj.GetNumber("dailyTimes");
            string dataLastTime = stage.Obj.GetString("runDate");
            string firstRewardsStatus = stage.Obj.GetString("firstRewardsStatus");

            // stageId must have three '-' parts: the first goes to stageDataDictAdd as its second
            // argument and the next two to the Level constructor. For example, "2-3-4" stores
            // Level(3, 4, …) under 2. Stages with zero stars are not stored.
            string[] stageSplit = stageId.Split('-');
            if (stageStars > 0) {
                pveHandler.stageDataDictAdd(
                    new PVEHandler.Level(Int32.Parse(stageSplit[1]), Int32.Parse(stageSplit[2]),stageStars, dailyTimes, dataLastTime, firstRewardsStatus),
                    Int32.Parse(stageSplit[0]));
            }
        }
    }
    /// <summary>
    /// Replaces the chest table; each key is parsed as an int and mapped to one bool per box in its
    /// array.
    /// </summary>
    private void LoadPVEChestStatus(JSONObject chestStatus) {
        if (UtilityFunctions.IsNull(chestStatus)) {
            return;
        }

        pveHandler.chestStatus.Clear();
        foreach ( var pair in chestStatus) {
            JSONArray boxes = chestStatus.GetArray(pair.Key);
            bool[] boxStatus = new bool[boxes.Length];
            for (int i = 0; i < boxes.Length; i++ ) {
                boxStatus[i] = boxes[i].Boolean;
            }
            pveHandler.chestStatus.Add(Int32.Parse(pair.Key), boxStatus);
        }
    }

    private void LoadSigninState(JSONObject signinStateJson) {
        DateTime lastSigninDate;
        if (signinStateJson.ContainsKey("lastSigninDate")
            && DateTime.TryParse(signinStateJson.GetString("lastSigninDate"), out lastSigninDate)) {
            DateTime currentTime = TimeManager.Instance.GetCurrentTime();
            // The current time is shifted eight hours ahead before taking its date, and "today"
            // below means that shifted date.
            DateTime currentDate = currentTime.AddHours(8).Date;

            // True only when lastSigninDate is later than the start of that date.
            HasTodaySignined = (currentDate - lastSigninDate).TotalSeconds < 0;
            DateTime yesterDate = currentDate.AddDays(-1);
            // The server's signinCount is kept only when the last sign-in is after the start of
            // yesterday; otherwise CurrentSigninCount keeps its previous value.
            bool isContinuous = (lastSigninDate - yesterDate).TotalSeconds > 0;//是否是连续签到
            if (isContinuous && signinStateJson.ContainsKey("signinCount")) {
                CurrentSigninCount = (int)signinStateJson.GetNumber("signinCount");
            }
        }
        else {
            // A missing or unparseable date counts as not signed in today and leaves the sign-in
            // count untouched.
            HasTodaySignined = false;
        }
    }
    #endregion

    /// <summary>
    /// Creates every manager fresh. The first entry of CharacterDefinitionsList becomes both the
    /// owned character (level 1, its initial grade) and the current character, so that list must be
    /// non-empty.
    /// </summary>
    protected void InitializeNewState() {

        SceneSingleton<CustomizationItemList>.Instance.init();
        
        this.ActivityHandle = new ActivityHandle();
        InitializeGameTickets();
        Consumables = new ConsumablesStorage();
        cardManage = new CardManage();
        bossManage = new BossManage();
        OwnedAvatar = new AvatarManager();
        CurrentCards = new List<string>();
        CurrentBossCards = new List<string>();
        OwnedCharacters = new CharacterManager();
        var firstCharacter = CharacterDefinitions.CharacterDefinitionsList[0];
        OwnedCharacters.SetCharacterData(firstCharacter.id, 1, firstCharacter.initialGrade);
        currentCharacter = CharacterDefinitions.CharacterDefinitionsList[ 0 ].id;
        Wallet = new Wallet();

        CardSlotManager = new CardSlotManager();
        CardDealer = new CardDealHandler();
        ShoppingCart = new ShoppingHandler();
        ArenaOffice = new ArenaHandler();


        this.pveHandler = new PVEHandler();
        this.classicHandler = new ClassicHandler();
        this.matchHandler = new MatchHandler();
        this.monthCardHandler = new MonthCardHandler();
        this.cardUpLvHandle = new CardUpLvHandle();

        // Achievement updates are switched on as part of building a new state.
        AchievementManager.Instance.EnableAchievementsUpdate = true;

        this.TaskManager = new TaskManager();

        this.mailHandle = new MailHandle();
        this.dailyGiftHandle = new DailyGiftHandle();
        ShowedMailPoint = false;

        MissionStatus = new MissionManager();

        ShowUnclaimMainTask = false;
        ShowUnclaimDailyTask = false;
        ShowUnclaimAchievement = false;
        ShowUnclaimMail = false;
        UnclaimMainTaskIds = new List<string>();
        UnclaimDailyTaskIds = new List<string>();
        UnclaimAchievementIds = new List<string>();

        MissionChests = new CompleteBoxManager();

        BestScore = 0;
        BestRunningDistance = 0;

        EquippedCard = string.Empty;
        
        EventFlags = new EventFlagsHolder();
    }

    /// <summary>
    /// Rebuilds heart storage with its regeneration interval and cap taken from GameDatas.configs;
    /// the third argument is passed as -1.
    /// </summary>
    public void InitializeGameTickets() {
        GameTickets = new RegeneratingStorage(
            GameDatas.configs.heartRegenerationTimeInSeconds,
            GameDatas.configs.maxHeartsGenerated,
            -1
        );
    }
    
    public TaskManager TaskManager;

    public MailHandle mailHandle;

    public DailyGiftHandle dailyGiftHandle;

    /// <summary>
    /// Emptied both by InitializeNewState and by Reset.
    /// </summary>
    public string EquippedCard;

    public int CurrentSigninCount { get; private set; }

    public bool HasTodaySignined { get; private set; }

    public int setNeedForFever;
    public Dictionary<string, int> bossLevel = new Dictionary<string, int>() { 
		{"anubis", 1},
		{"anubis1", 1},
		{"anubis2", 1}
    };

    /// <summary>
    /// Refuses cards at level 0 in cardManage and ids already selected; returns true only when the
    /// id was appended.
    /// </summary>
    public bool SelectCard(string id) {
		if (cardManage.GetCardLevel (id) == 0) {
			return false;
		}
        if (CurrentCards.Contains(id)) {
            return false;
        }

        CurrentCards.Add(id);

        return true;
    }

    /// <summary>
    /// Returns false when the id was not in the selection.
    /// </summary>
    public bool UnselectCard(string id) {
        if (CurrentCards.Remove(id)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same rules as SelectCard, applied to the boss lineup.
    /// </summary>
    public bool SelectBossCard(string id) {
		if (cardManage.GetCardLevel (id) == 0) {
			return false;
		}
        if (CurrentBossCards.Contains(id)) {
            return false;
        }

        CurrentBossCards.Add(id);
        return true;
    }

    public bool UnselectBossCard(string id) {
        if (CurrentBossCards.Remove(id)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only characters with a level above 0 in OwnedCharacters can be selected.
    /// </summary>
    public bool SelectCharacter(int id) {
        if (OwnedCharacters.GetCharacterLevel(id) == 0) {
            return false;
        }
        currentCharacter = id;
        return true;
    }
    
    public void SetCurrentCharacter(int id) {
        currentCharacter = id;
    }
    
    public Mission lastMission {
        get;
        set;
    }
}
