/*
 * Checks the game's data tables in three ways: that GameDatas and the standalone loaders build
 * them from the Resources assets, that each table's setting loader overrides rows by their server
 * keys while unlisted or unparsable rows stay as the asset made them, and that setting.json
 * applies only above version five. Most setting tests build a fresh table and feed it JSON written
 * with single quotes through Json. They then compare reward lists through Contents, which flattens
 * them to "type:id:amount" text. Tests that touch shared singletons, Resources.RootFolder or
 * Application.persistentDataPath save the old value and put it back in a finally block, so later
 * tests see the assets unchanged. One test starts Host.dll as a separate process to see settings
 * applied at boot, and the last ones put outfit pieces on a Spine skeleton built per test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Monsu.JSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The data tables as GameDatas builds them from Resources, the server settings of
/// setting.json on top of them, reward JSON and outfit pieces on a skeleton. Settings are applied
/// to fresh table objects (matches, whose loader is internal, through GameDatas.UpdateNewSetting
/// and restored), so the shared GameDatas stays as the assets made it.
/// </summary>
public class DataTablesTests
{
    // ---- the tables load from Resources ----

    [Fact]
    public void GameDatasBuildsEveryTableFromTheAssets()
    {
        // Touches every table GameDatas exposes, plus the singletons and static definition lists,
        // so a missing or unparsable asset fails at the assertion that reads it.
        Assert.Equal(3, GameDatas.levels.GetRegionLevelCount(0));
        Assert.NotNull(GameDatas.cards.GetCardDefinition("cat"));
        Assert.NotNull(GameDatas.consumables.GetConsumableDefinition(ConsumableType.dashBoostConsumable));
        Assert.Equal(new[] { "cat", "hornet" }, GameDatas.configs.InitialCards);
        Assert.Equal(100f, GameDatas.configs.coinsPerGem);
        Assert.Equal(20, GameDatas.configs.GetCharacterLevelCap(2));
        Assert.Equal(new[] { "anubis", "anubis1", "anubis2" }, GameDatas.bosses.GetAllBossID());
        Assert.NotNull(GameDatas.purchases.GetIapPurchaseForType(PurchaseType.gemSmall));
        Assert.Equal(3, GameDatas.tasks.GetAllMainTasks().Count());
        Assert.NotNull(GameDatas.dailyGifts.GetADsRewards("ad1"));
        Assert.Equal(7, GameDatas.signinGifts.GetSigninRewards().Count());
        Assert.NotNull(GameDatas.matches.GetMatchData(MatchType.COIN));
        Assert.NotNull(GameDatas.endlessRewards.GetData(EndlessRankType.monthly));
        Assert.NotNull(Singleton<AdvertisementManager>.Instance.advertisements.GetRewardAd(AdId.splash));
        Assert.NotEmpty(CharacterDefinitions.CharacterDefinitionsList);
        Assert.NotNull(CompleteBoxDefinitions.GetCompleteBoxDefinition(0));
        Assert.NotEmpty(CustomizationItemDefinitions.customizationItemDefinitions);
    }

    /// <summary>Every table of an asset is iterated by its reader, so none may be missing.</summary>
    [Theory]
    [InlineData("achievements", typeof(GameAchievementDefinitions))]
    [InlineData("activities", typeof(GameActivityDefination))]
    [InlineData("avatar_definition_list", typeof(AvatarDefinitionList))]
    [InlineData("cdkeyRewards", typeof(GameCdkeyRewardDefination))]
    [InlineData("world_definitions", typeof(SerializedWorldData))]
    [InlineData("purchase", typeof(GamePurchaseDefinitions))]
    public void DefinitionAssetLoadsWithAllItsTables(string name, Type type)
    {
        // ConfigurationLoader.Load is generic, so the type from InlineData is bound through
        // reflection; Invoke gets null as its target because Load is static, and the asset name is
        // its only argument.
        MethodInfo load = typeof(ConfigurationLoader).GetMethod("Load").MakeGenericMethod(type);
        object asset = load.Invoke(null, new object[] { name });

        Assert.IsType(type, asset);
        // Only public fields whose type is a collection are checked; string is left out because it
        // is IEnumerable too. A null field puts the asset and field name into the failure text.
        foreach (FieldInfo field in type.GetFields().Where(f => typeof(System.Collections.IEnumerable).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(string)))
        {
            Assert.True(field.GetValue(asset) != null, name + "." + field.Name + " is missing");
        }
    }

    // ---- levels ----

    [Fact]
    public void LevelIsLookedUpByDifficultyRegionLevelWithRegionsBackToBack()
    {
        GameDataLevel levels = GameDatas.levels;

        // The arguments are region, level and difficulty, each counted from zero, while ids read
        // difficulty-region-level counted from one. Region one holds three levels, so region two's
        // first level is the fourth normal row.
        LevelData normal = levels.GetLevelData(1, 0, 0);   // "1-2-1": the 4th normal row
        Assert.Equal(LevelType.Score, normal.类型);
        Assert.Equal(new[] { 2000, 4000, 8000 }, normal.目标);
        Assert.Equal(1, normal.体力消耗);
        // Difficulty 1 picks the hard row of the same level, with doubled goals and doubled cost.
        LevelData hard = levels.GetLevelData(1, 0, 1);     // "2-2-1"
        Assert.Equal(new[] { 4000, 8000, 16000 }, hard.目标);
        Assert.Equal(2, hard.体力消耗);
        Assert.Equal(3, hard.每日次数);
        // Level index 3 in the first region runs past its three levels and gives null rather than
        // moving into the next region.
        Assert.Null(levels.GetLevelData(0, 3, 0));          // region 1 has 3 levels

        // Star rewards are mapped into ResourceContent only so Contents can print them.
        Assert.Equal("CARDS:gorilla:1,GEMS::10", Contents(levels.GetStarReward(0, 0, 9).Select(s => new ResourceContent(s.类型, s.id, s.数量))));
        Assert.Equal("hornet", levels.GetLevelFirstReward(0, 0, 0).奖励ID);
        Assert.Equal(600, levels.GetBossData(1, 0, 2).血量);
        // The first loot entry has an empty id, so an id-less drop shows as "".
        Assert.Equal(new[] { "", "cat" }, levels.GetLevelLoot(0, 0, 0).Select(l => l.id));
    }

    [Fact]
    public void StagesSettingReplacesLevelByItsDifficultyRegionLevelId()
    {
        // A new GameDataLevel starts from the asset rows, and LoadNewSettings replaces only the
        // rows its 'stages' entries can place.
        var levels = new GameDataLevel();
        // 'bad' is not a difficulty-region-level id and '1-1-1' has an unknown goal type, so
        // neither changes a row. The NOPE reward is dropped while GEMS stays.
        levels.LoadNewSettings(Json(@"{'stages':[
            {'id':'2-1-2','hearts':3,'goal':{'type':'Event','amount':[7,8],'event':'BossKilled'},'DailyTimesLimit':4,
             'rewards':[{'type':'GEMS'},{'type':'NOPE'}],'firstRewards':[{'type':'CARDS','id':'cat'}]},
            {'id':'bad','hearts':1,'goal':{'type':'Distance','amount':[1]},'rewards':[]},
            {'id':'1-1-1','hearts':9,'goal':{'type':'Nope','amount':[1]},'rewards':[]}]}"));

        // '2-1-2' is hard difficulty, region one, level two, which is region 0, level 1,
        // difficulty 1 in this call.
        LevelData stage = levels.GetLevelData(0, 1, 1);
        Assert.Equal(LevelType.Event, stage.类型);
        Assert.Equal(GameEvent.BossKilled, stage.事件);
        // Goal amounts are padded with zeros up to three, so [7,8] becomes 7, 8, 0. 'hearts' lands
        // in 体力消耗 and 'DailyTimesLimit' in 每日次数.
        Assert.Equal(new[] { 7, 8, 0 }, stage.目标);
        Assert.Equal(3, stage.体力消耗);
        Assert.Equal(4, stage.每日次数);
        // GetLevelLoot takes difficulty first, so (1, 0, 1) is the same '2-1-2' stage; its loot
        // comes from 'rewards', while 'firstRewards' feeds GetLevelFirstReward.
        Assert.Equal(ResourceType.GEMS, Assert.Single(levels.GetLevelLoot(1, 0, 1)).类型);
        Assert.Equal("cat", levels.GetLevelFirstReward(0, 1, 1).奖励ID);
        Assert.Equal(1, levels.GetLevelData(0, 0, 0).体力消耗);   // unknown goal type: asset kept
    }

    [Fact]
    public void ScenesSettingGivesFirstHalfOfChestsToNormalAndRestToHard()
    {
        var levels = new GameDataLevel();
        // The four chests of scene '1' split in two: the first two go to normal difficulty and the
        // last two to hard, each keyed by its goal.
        levels.LoadNewSettings(Json(@"{'scenes':[{'id':'1','chests':[
            {'goal':3,'rewards':[{'type':'GEMS','amount':7}]},{'goal':6,'rewards':[]},
            {'goal':3,'rewards':[{'type':'COINS','amount':9}]},{'goal':6,'rewards':[]}]}]}"));

        // GetStarReward takes difficulty, region and star goal, so the normal goal-3 chest gets
        // the 7 gems and the hard goal-3 chest the 9 coins.
        Assert.Equal(7, Assert.Single(levels.GetStarReward(0, 0, 3)).数量);
        Assert.Equal(9, Assert.Single(levels.GetStarReward(1, 0, 3)).数量);
        // Goal 9 is not in the setting, so that chest keeps its two asset rewards.
        Assert.Equal(2, levels.GetStarReward(0, 0, 9).Count);
    }

    // ---- bosses ----

    [Theory]
    [InlineData(0, 200)]
    [InlineData(3, 400)]
    [InlineData(5, 660)]
    [InlineData(9, 660)]
    public void BossHealthIsReadPerLevelClampedToOneToFive(int level, int health)
    {
        // Levels below one read level one's health and levels above five read level five's, so 0
        // gives 200 and 9 gives 660, the same as 5. An unknown boss gives 0 instead of throwing.
        Assert.Equal(health, GameDatas.bosses.GetBossStartHealth("anubis1", level));
        Assert.Equal(0, GameDatas.bosses.GetBossStartHealth("nobody", level));
    }

    [Fact]
    public void BossUpgradeCostsServeLevelsOneToFour()
    {
        // Costs exist for levels 1 to 4 only; level 0, level 5 and an unknown boss give null
        // rather than a clamped cost.
        GameDataBoss.BossUpCost cost = GameDatas.bosses.GetBossUpgradeCosts("anubis", 4);
        Assert.Equal((4, 20, Wallet.Currency.GEMS, 50), (cost.level, cost.fragAmount, cost.otherType, cost.otherAmount));
        Assert.Null(GameDatas.bosses.GetBossUpgradeCosts("anubis", 5));
        Assert.Null(GameDatas.bosses.GetBossUpgradeCosts("anubis", 0));
        Assert.Null(GameDatas.bosses.GetBossUpgradeCosts("nobody", 1));
    }

    [Fact]
    public void BossUpCostsSettingOverridesCostsByPosition()
    {
        var bosses = new GameDataBoss();
        // The settings array is passed in directly, not wrapped in an object. 'lvCosts' entries
        // replace costs by position, with the first entry as level 1.
        bosses.LoadNewSettings(Json(@"{'a':[{'id':'anubis','lvCosts':[{'frags':1,'other':{'type':'GEMS','amount':2}},
            {'frags':3,'other':{'type':'COINS','amount':4}}]},{'id':'ghost','lvCosts':[{'frags':1,'other':{'type':'GEMS','amount':1}}]}]}").GetArray("a"));

        Assert.Equal((1, Wallet.Currency.GEMS, 2), Cost(bosses.GetBossUpgradeCosts("anubis", 1)));
        Assert.Equal((3, Wallet.Currency.COINS, 4), Cost(bosses.GetBossUpgradeCosts("anubis", 2)));
        // Level 3 has no entry in the setting and keeps its asset cost, and anubis1, which is not
        // listed, keeps all of its costs.
        Assert.Equal((15, Wallet.Currency.COINS, 1500), Cost(bosses.GetBossUpgradeCosts("anubis", 3)));
        Assert.Equal((5, Wallet.Currency.COINS, 500), Cost(bosses.GetBossUpgradeCosts("anubis1", 1)));
    }

    // ---- cards ----

    [Fact]
    public void CardAttributeGrowsByTheUpgradeIncrementsPerLevel()
    {
        CardDefinition hornet = GameDatas.cards.GetCardDefinition("hornet");

        // Attribute 3 rises by one per level up to 5, then by two at level 6, following the card's
        // upgrade increments.
        Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f, 7f }, Enumerable.Range(1, 6).Select(l => hornet.GetAttribute(3, l, false)));
        // With the flag set, attribute 1 grows from 4 at level 1 to 9 at level 6; without the
        // flag, the same level reads the flat 5.
        Assert.Equal(new[] { 4f, 9f }, new[] { hornet.GetAttribute(1, 1, true), hornet.GetAttribute(1, 6, true) });
        Assert.Equal(5f, hornet.GetAttribute(1, 6, false));   // not the upgraded attribute: base value
        Assert.Equal(0f, hornet.GetAttribute(4, 1, false));   // no such attribute
    }

    /// <summary>MaxCardLevel was 0, which clamped every shown card level to 0.</summary>
    [Fact]
    public void MaxCardLevelIsTheHighestLevelTheTablesHold()
    {
        GameCardDefinition cards = GameDatas.cards;
        CardDefinition hornet = cards.GetCardDefinition("hornet");
        int max = cards.MaxCardLevel;

        // One level past the maximum reads the same value as the maximum, so levels clamp there.
        // The level below differs, so the maximum is where growth stops.
        Assert.Equal(hornet.GetAttribute(3, max + 1, false), hornet.GetAttribute(3, max, false));
        Assert.NotEqual(hornet.GetAttribute(3, max - 1, false), hornet.GetAttribute(3, max, false));
        // An upgrade cost exists out of the level below the maximum, and none out of the maximum
        // itself.
        Assert.NotNull(cards.GetCardUpgradeCost(CardDefinition.CardType.Common, max - 1));
        Assert.Null(cards.GetCardUpgradeCost(CardDefinition.CardType.Common, max));
    }

    [Fact]
    public void CardUpgradeCostIsFragmentsCoinsGemsByRarityAndLevel()
    {
        // The array is fragments, coins, gems: an Epic at level 2 costs gems and a Rare at level 5
        // costs coins, with the other currency at 0.
        Assert.Equal(new[] { 60, 0, 40 }, GameDatas.cards.GetCardUpgradeCost(CardDefinition.CardType.Epic, 2));
        Assert.Equal(new[] { 100, 1500, 0 }, GameDatas.cards.GetCardUpgradeCost(CardDefinition.CardType.Rare, 5));
    }

    [Fact]
    public void CardUpCostsSettingOverridesCoinOrGemCostsOnly()
    {
        // Instantiate gives a copy of the loaded asset, so the override stays off the object the
        // Resources load returned; the copy is initialized before the setting goes on top.
        GameCardDefinition cards = UnityEngine.Object.Instantiate(ConfigurationLoader.Load<GameCardDefinition>("cards"));
        cards.Initialize();
        // Only an entry whose 'other' is coins or gems is applied, its frags included. The HEARTS
        // entry leaves level 2 at its asset 40 fragments and 600 coins, 'legend' with an empty
        // list changes nothing, and Common isn't named at all.
        cards.LoadNewSetting(Json(@"{'cardUpCosts':[{'type':'rare','lvCosts':[{'frags':1,'other':{'type':'GEMS','amount':2}},
            {'frags':3,'other':{'type':'HEARTS','amount':4}}]},{'type':'legend','lvCosts':[]}]}"));

        // Gems go in the third slot, and coins stay 0.
        Assert.Equal(new[] { 1, 0, 2 }, cards.GetCardUpgradeCost(CardDefinition.CardType.Rare, 1));
        Assert.Equal(new[] { 40, 600, 0 }, cards.GetCardUpgradeCost(CardDefinition.CardType.Rare, 2));
        Assert.Equal(new[] { 10, 100, 0 }, cards.GetCardUpgradeCost(CardDefinition.CardType.Common, 1));
    }

    // ---- shop ----

    [Fact]
    public void ShopHoldsPricesContentsGemShopAndReviveCosts()
    {
        var shop = new GameDataPurchase();

        // Revive packs are non-IAP rows looked up by name. gemSmall is an IAP row, so the non-IAP
        // lookup gives null for it.
        NonIapPurchaseData revive = shop.GetNonIapPurchaseForType("revivePack2");
        Assert.Equal((20, Wallet.Currency.GEMS), (revive.cost, revive.currency));
        Assert.Null(shop.GetNonIapPurchaseForType(PurchaseType.gemSmall));
        Assert.Equal("com.game.google.gemSmall", shop.GetIapPurchaseForType(PurchaseType.gemSmall).googleIapId);
        Assert.Equal("CARDS:gorilla:1,CARDS:spider:1", Contents(shop.GetPurchaseDataForType(PurchaseType.cardBundle).contents));
        Assert.Equal(new[] { PurchaseType.coinOffer1, PurchaseType.gemDiscount1, PurchaseType.strengthBundle, PurchaseType.cardBundle,
            PurchaseType.gemCoinBundle, PurchaseType.gemDiscount2, PurchaseType.gemSmall, PurchaseType.gemMedium, PurchaseType.gemBig,
            PurchaseType.gemHuge, PurchaseType.gemTremen, PurchaseType.gemMax, PurchaseType.coinOffer2, PurchaseType.coinOffer3,
            PurchaseType.coinOffer4 }, shop.GetGemShopPurchases());
        // containsIAPPurchaseType holds for coinOffer, a type not itself in the gem shop list.
        Assert.True(shop.containsIAPPurchaseType(PurchaseType.coinOffer));

        // GetCostForRevive takes the revive count from zero and pairs the pack type with its
        // price: 0 gives revivePack1 at 10 and 2 gives revivePack3 at 40. 3 is past the last pack
        // and gives null.
        Pair<PurchaseType, NonIapPurchaseData> third = shop.GetCostForRevive(2);
        Assert.Equal((PurchaseType.revivePack3, 40), (third.First, third.Second.cost));
        Assert.Equal(10, shop.GetCostForRevive(0).Second.cost);
        Assert.Null(shop.GetCostForRevive(3));
    }

    [Fact]
    public void GemShopLeavesOutOneTimeOffersThePlayerCannotBuy()
    {
        GameController controller = Singleton<GameController>.Instance;
        // The flag lives on the shared GameController, so its value is saved and put back even
        // when an assertion throws.
        bool saved = controller.CanBuyGemDiscount1;
        controller.CanBuyGemDiscount1 = false;
        try
        {
            List<PurchaseType> list = new GameDataPurchase().GetGemShopPurchases();
            // While the flag is false, gemDiscount1 is left out and coinOffer1 stays.
            Assert.DoesNotContain(PurchaseType.gemDiscount1, list);
            Assert.Contains(PurchaseType.coinOffer1, list);
        }
        finally
        {
            controller.CanBuyGemDiscount1 = saved;
        }
    }

    [Fact]
    public void PurchaseSettingsOverridePricesContentsAndSubscriptions()
    {
        var shop = new GameDataPurchase();
        // 'nothing' names no purchase type and is skipped. 'purchaseDefs' replaces a bundle's
        // contents entirely, dropping the asset's gorilla and spider, and each 'subscriptions'
        // entry carries a period and contents per name.
        shop.LoadNewJson(Json(@"{'prices':[{'name':'revivePack1','currency':'COINS','price':99},{'name':'nothing','currency':'GEMS','price':1}],
            'iap':[{'name':'gemBig'}],
            'purchaseDefs':[{'name':'cardBundle','contents':[{'type':'CARDS','id':'cat','amount':2}]}],
            'subscriptions':[{'name':'gemSmall','period':30,'contents':[{'type':'GEMS','amount':10}]}]}"));

        NonIapPurchaseData revive = shop.GetCostForRevive(0).Second;
        Assert.Equal((99, Wallet.Currency.COINS), (revive.cost, revive.currency));
        Assert.Equal("CARDS:cat:2", Contents(shop.GetPurchaseDataForType(PurchaseType.cardBundle).contents));
        SubscriptData subscription = shop.GetSubscriptDataForType("gemSmall");
        Assert.Equal(30, subscription.period);
        Assert.Equal("GEMS::10", Contents(subscription.contents));
    }

    [Theory]
    [InlineData("'prices':[{'name':'gemSmall','currency':'GEMS','price':5}]")]
    [InlineData("'iap':[{'name':'revivePack1'}]")]
    public void PurchaseSettingNamingAnItemOfTheOtherKindLeavesItAndLoadsTheRest(string entry)
    {
        var shop = new GameDataPurchase();
        // The entry under test comes first, followed by a valid purchaseDefs block, so a row of
        // the wrong kind can be seen not to stop the rest.
        shop.LoadNewJson(Json("{" + entry + ",'purchaseDefs':[{'name':'cardBundle','contents':[{'type':'CARDS','id':'cat','amount':2}]}]}"));

        // gemSmall keeps its store id and revivePack1 its price of 10, whichever list named them.
        Assert.Equal("com.game.google.gemSmall", shop.GetIapPurchaseForType(PurchaseType.gemSmall).googleIapId);
        Assert.Equal(10, shop.GetNonIapPurchaseForType(PurchaseType.revivePack1).cost);
        Assert.Equal("CARDS:cat:2", Contents(shop.GetPurchaseDataForType(PurchaseType.cardBundle).contents));
    }

    [Fact]
    public void GemShopListsAnOfferSoldForGemsBesideTheStoreItems()
    {
        // RootFolder is a shared static, so it is saved here and restored in finally before other
        // tests load assets.
        string resources = Resources.RootFolder;
        // A purchase table whose coin offer is priced in gems (a non-IAP row).
        Resources.RootFolder = TestSetup.ServerFolder(("Configs/purchase", @"{'非IAP计费点':[{'商品ID':'coinOffer2','价格':50,'货币类型':'GEMS'}],
            'IAP计费点':[{'商品ID':'gemSmall','googleIapId':'g'},{'商品ID':'gemBig','googleIapId':'NotShown'}],
            '商品信息':[],'订阅类计费点':[],'订阅类商品信息':[]}".Replace('\'', '"')));
        try
        {
            // Only the store row gemSmall and the gem-priced coinOffer2 are listed, in that order;
            // gemBig is not, though it has a store id.
            Assert.Equal(new[] { PurchaseType.gemSmall, PurchaseType.coinOffer2 }, new GameDataPurchase().GetGemShopPurchases());
        }
        finally
        {
            Resources.RootFolder = resources;
        }
    }

    // ---- tasks ----

    [Fact]
    public void MainAndDailyTasksCarryTheirGoalsAndRewards()
    {
        // Main and daily tasks are separate lookups, so a daily id asked for as a main task gives
        // null.
        Task main = GameDatas.tasks.GetMainTask("M002");
        Assert.Equal((50, TaskType.soldier_kill_count, "M001"), (main.completeCount, main.type, main.requiredMainTask));
        Assert.Equal("GEMS::10,COINS::500", Contents(main.rewards));
        Task daily = GameDatas.tasks.GetDailyTask("D003");
        Assert.Equal((1, TaskType.boss_kill_count), (daily.completeCount, daily.type));
        Assert.Equal("HEARTS::1", Contents(daily.rewards));
        Assert.Null(GameDatas.tasks.GetMainTask("D003"));
        Assert.Equal("witch_sheep", GameEventString.WitchSheep);
    }

    [Fact]
    public void TaskSettingsKeepOnlyListedMainTasksAndUpdateDailyTasks()
    {
        var tasks = new GameDataTasks();
        // The main setting keeps only listed ids the asset already has. M002 is updated and kept,
        // M999 is unknown and dropped, and asset tasks that aren't listed are gone. 'preTask' sets
        // requiredMainTask.
        tasks.LoadNewSettings_main(Json(@"{'a':[{'id':'M002','type':'boss_kill_count','goal':3,'rewards':[{'type':'COINS','amount':1}],'preTask':'M003'},
            {'id':'M999','type':'boss_kill_count','goal':1,'rewards':[]}]}").GetArray("a"));
        // The daily setting updates in place: an unknown type keeps the asset's type while the
        // goal still changes, and D002, which isn't listed, keeps its 100.
        tasks.LoadNewSettings_daily(Json("{'a':[{'id':'D001','type':'nonsense','goal':5,'rewards':[]}]}").GetArray("a"));

        Task main = Assert.Single(tasks.GetAllMainTasks());
        Assert.Equal(("M002", TaskType.boss_kill_count, 3, "M003"), (main.taskId, main.type, main.completeCount, main.requiredMainTask));
        Assert.Equal("COINS::1", Contents(main.rewards));
        Task daily = tasks.GetDailyTask("D001");
        Assert.Equal((TaskType.soldier_kill_count, 5), (daily.type, daily.completeCount));
        Assert.Equal(100, tasks.GetDailyTask("D002").completeCount);
    }

    // ---- matches and rankings ----

    [Fact]
    public void MatchHasTicketChampionshipAndRewardsPerRank()
    {
        // Rank rewards are keyed by rank counted from 1, and first place also carries a
        // championship.
        GameDataMatches.MatchDatas match = GameDatas.matches.GetMatchData(MatchType.COIN);
        Assert.Equal((Wallet.Currency.COINS, 500, 1), (match.ticketType, match.ticketPrice, match.championshipReward));
        Assert.Equal("COINS::3000,CHAMPIONSHIPS::1", Contents(match.rankRewards[1]));
        Assert.Equal("COINS::800", Contents(match.rankRewards[3]));
    }

    [Theory]
    [InlineData("{'type':'COIN','ticket':{'currency':'GEMS','price':5},'championshipReward':2,'rankRewards':[{'rank':1,'contents':[{'type':'GEMS','amount':50}]}]}", true)]
    [InlineData("{'type':'COIN','championshipReward':2,'rankRewards':[]}", false)]
    [InlineData("{'type':'COIN','ticket':{'currency':'GEMS','price':5},'championshipReward':2,'rankRewards':[{'rank':1}]}", false)]
    public void MatchesSettingReplacesAllMatchesAndDropsIncompleteOnes(string match, bool kept)
    {
        // The restore below clears and refills the very dictionary GetAllData returns, so a copy
        // of its entries is taken before the shared table is changed.
        Dictionary<MatchType, GameDataMatches.MatchDatas> saved = new Dictionary<MatchType, GameDataMatches.MatchDatas>(GameDatas.matches.GetAllData());
        try
        {
            // The 'matches' array replaces all matches, so a dropped entry leaves COIN with no
            // data at all.
            GameDatas.UpdateNewSetting(Json("{'matches':[" + match + "]}"));

            GameDataMatches.MatchDatas data = GameDatas.matches.GetMatchData(MatchType.COIN);
            // An entry survives only with a ticket and with every rank carrying contents; missing
            // either drops the whole match.
            Assert.Equal(kept, data != null);
            if (kept)
            {
                Assert.Equal((Wallet.Currency.GEMS, 5, 2), (data.ticketType, data.ticketPrice, data.championshipReward));
                Assert.Equal("GEMS::50", Contents(Assert.Single(data.rankRewards).Value));
            }
        }
        finally
        {
            Dictionary<MatchType, GameDataMatches.MatchDatas> now = GameDatas.matches.GetAllData();
            now.Clear();
            foreach (var pair in saved)
            {
                now[pair.Key] = pair.Value;
            }
        }
    }

    [Fact]
    public void EndlessRankRewardsArePerPeriodAndRank()
    {
        // Keys are ranks, and weekly holds rows for rank 1 and rank 100.
        Dictionary<int, List<ResourceContent>> weekly = GameDatas.endlessRewards.GetData(EndlessRankType.weekly);
        Assert.Equal("COINS::3000,GEMS::30", Contents(weekly[1]));
        Assert.Equal("COINS::600", Contents(weekly[100]));
        EndlessRankType type;
        // The int maps to a period: 2 is monthly, and 3 has none, which returns false.
        Assert.True(GameDataEndlessRankRewards.GetEndlessRankType(2, out type));
        Assert.Equal(EndlessRankType.monthly, type);
        Assert.False(GameDataEndlessRankRewards.GetEndlessRankType(3, out type));
    }

    [Fact]
    public void EndlessSettingReplacesEveryPeriod()
    {
        var rewards = new GameDataEndlessRankRewards();
        // The array replaces every period, so daily, which is absent from it, is gone. 'min'
        // becomes the key and 'rankRewards' the contents.
        rewards.LoadJsonArray(Json("{'a':[{'type':'monthly','timingRewards':[{'min':5,'rankRewards':[{'type':'GEMS','amount':7}]}]}]}").GetArray("a"));

        Assert.Null(rewards.GetData(EndlessRankType.daily));
        KeyValuePair<int, List<ResourceContent>> monthly = Assert.Single(rewards.GetData(EndlessRankType.monthly));
        Assert.Equal((5, "GEMS::7"), (monthly.Key, Contents(monthly.Value)));
    }

    // ---- gifts and advertisements ----

    [Fact]
    public void DailyAdGiftsAndSigninGiftsArePerIdAndDay()
    {
        Assert.Equal("COINS::500,HEARTS::1", Contents(GameDatas.dailyGifts.GetADsRewards("ad1")));
        Assert.Null(GameDatas.dailyGifts.GetADsRewards("normal1"));
        // Sign-in days count from 0 to 6, so day 7 is past the table and gives null.
        Assert.Equal("COINS::100", Contents(GameDatas.signinGifts.GetSigninReward(0)));
        Assert.Equal("COINS::700,GEMS::20", Contents(GameDatas.signinGifts.GetSigninReward(6)));
        Assert.Null(GameDatas.signinGifts.GetSigninReward(7));
    }

    [Fact]
    public void GiftSettingsReplaceTheSentAdsAndSigninDays()
    {
        var daily = new GameDailyGifts();
        // The ads setting merges by id: ad2 is set and ad1 keeps its asset rewards. The sign-in
        // setting replaces days by position, so only day 0 changes.
        daily.LoadNewSettings(Json("{'ads':[{'id':'ad2','rewards':[{'type':'COINS','amount':1}]}]}"));
        var signin = new SigninGifts();
        signin.LoadNewSettings(Json("{'a':[{'rewards':[{'type':'GEMS','amount':3}]}]}").GetArray("a"));

        Assert.Equal("COINS::1", Contents(daily.GetADsRewards("ad2")));
        Assert.Equal("COINS::500,HEARTS::1", Contents(daily.GetADsRewards("ad1")));
        Assert.Equal("GEMS::3", Contents(signin.GetSigninReward(0)));
        Assert.Equal("COINS::200", Contents(signin.GetSigninReward(1)));
    }

    [Fact]
    public void AdvertisementHasItsLimitAndRewards()
    {
        GameDataAdvertisement ad = Singleton<AdvertisementManager>.Instance.advertisements.GetRewardAd(AdId.splash);
        // The splash ad is limited by count to 5 showings.
        Assert.Equal((AdLimitType.Count, 5, true, AdType.splash), (ad.limit, ad.count, ad.server, ad.type));
        Assert.Equal("GEMS::5,COINS::100", Contents(ad.rewards));
    }

    [Fact]
    public void AdvertisementsSettingReplacesAnAdWhoseNamesParse()
    {
        var ads = new GameDataAdvertisements();
        // The first entry's id 'SPLASH' still reaches AdId.splash and is applied. The second, with
        // limit 'weekly', doesn't replace it, so count 2 and server false remain. Rewards are read
        // from 'rankRewards'.
        ads.LoadJsonArray(Json(@"{'a':[{'id':'SPLASH','limit':'count','type':'splash','count':2,'server':false,'rankRewards':[{'type':'COINS','amount':9}]},
            {'id':'splash','limit':'weekly','type':'splash','count':7,'server':true,'rankRewards':[]}]}").GetArray("a"));

        GameDataAdvertisement ad = ads.GetRewardAd(AdId.splash);
        Assert.Equal((2, false), (ad.count, ad.server));
        Assert.Equal("COINS::9", Contents(ad.rewards));
    }

    // ---- setting.json ----

    [Theory]
    [InlineData(null, 5, false)]
    [InlineData("{'versionCode':7,'settings':{'version':7}}", 7, true)]
    [InlineData("{'versionCode':5,'settings':{'version':5}}", 5, false)]
    [InlineData("{'versionCode':7}", 7, false)]
    public void SettingJsonAppliesOnlyAboveVersionFive(string file, int fileVersion, bool applies)
    {
        string saved = Application.persistentDataPath;
        // An empty folder means setting.json holds only what each case writes.
        Application.persistentDataPath = TestSetup.NewFolder();
        try
        {
            if (file != null)
            {
                // The file is read by ConfigSetting directly, so the single quotes are swapped
                // here rather than through Json.
                File.WriteAllText(ConfigSetting.filePath, file.Replace('\'', '"'));
            }
            // Without a file the version reads as 5. Settings apply only when versionCode is above
            // 5 and a 'settings' object is present; otherwise CurrentVersion stays 5.
            Assert.Equal(fileVersion, ConfigSetting.GetConfigVersion());
            Assert.Equal(applies, ConfigSetting.GetSettingsJson() != null);
            Assert.Equal(applies ? fileVersion : 5, ConfigSetting.CurrentVersion);
        }
        finally
        {
            Application.persistentDataPath = saved;
            ConfigSetting.GetSettingsJson();   // caches the test data folder's version again
        }
    }

    [Fact]
    public void TextureSavedOverALargerFileLeavesOnlyTheNewPng()
    {
        string file = Path.Combine(TestSetup.NewFolder(), "shot.png");
        // The old file is 10000 bytes, far larger than the PNG of a 2 by 2 texture, so any
        // leftover tail would make the bytes differ.
        File.WriteAllBytes(file, new byte[10000]);
        Texture2D texture = new Texture2D(2, 2);

        Utility.SaveTextureAsPNG(texture, file);
        Assert.Equal(texture.EncodeToPNG(), File.ReadAllBytes(file));
    }

    [Fact]
    public void ConfigSettingOverridesTuningUnderItsServerNames()
    {
        GameState state = Singleton<GameState>.Instance;
        // GameTickets is read and written through reflection so its value can be saved before the
        // load and restored after it.
        PropertyInfo tickets = typeof(GameState).GetProperty("GameTickets");
        object savedTickets = tickets.GetValue(state);
        try
        {
            var config = new GameDataConfig();
            // Server names map onto other members: diamondsPerCoin sets coinDivision,
            // heartsPerPvpGame sets HeartCost_PVP and pvpGemCosts sets RefreshPVPCost.
            // Gem2DealsPerDay, absent here, reads 0, and coinsPerGem keeps the asset's 100.
            config.LoadNewSettings(Json("{'coinDealsPerDay':7,'gem1DealsPerDay':2,'diamondsPerCoin':4,'heartsPerPvpGame':3,'initialCards':['spider'],'pvpGemCosts':[1,2]}"));

            Assert.Equal((7, 2, 0), (config.CoinDealsPerDay, config.Gem1DealsPerDay, config.Gem2DealsPerDay));
            Assert.Equal((4f, 100f, 3), (config.coinDivision, config.coinsPerGem, config.HeartCost_PVP));
            Assert.Equal(new[] { "spider" }, config.InitialCards);
            Assert.Equal(new[] { 1, 2 }, config.RefreshPVPCost);
            Assert.Equal(new[] { 1, 2, 3 }, config.GemRefreshPVPCount);
        }
        finally
        {
            tickets.SetValue(state, savedTickets);   // the load re-creates the player's hearts
        }
    }

    [Fact]
    public void AchievementGroupsSettingSetsGoalsOfKnownAchievements()
    {
        var manager = new AchievementManager();
        // Only known ids take a goal: A001 and A002 do, and 'X' is not created. A002 has no
        // rewards and still gets its goal.
        manager.LoadNewSetting(Json("{'a':[{'achievements':[{'id':'A001','goal':5,'rewards':[{'type':'GEMS','amount':3}]},{'id':'A002','goal':7},{'id':'X','goal':1}]}]}").GetArray("a"));

        Assert.Equal(5, manager.GetAchievement("A001").CompletedCount);
        Assert.Equal(7, manager.GetAchievement("A002").CompletedCount);
        Assert.Null(manager.GetAchievement("X"));
    }

    [Fact]
    public void ActivitiesSettingReplacesEveryActivityGoal()
    {
        var activities = new ActivityHandle();
        // The array replaces all activities with a single group holding the one goal.
        activities.LoadDataFromJson(Json("{'a':[{'id':'x1','type':'gem_used_total','goal':9,'rewards':[{'type':'COINS','amount':1}]}]}").GetArray("a"));

        ActivityHandle.ActivityContent goal = Assert.Single(Assert.Single(activities.GetCurrentActivities()).activityContents);
        Assert.Equal(("x1", ActivityType.gem_used_total, 9), (goal.id, goal.type, goal.GetGoal()));
        Assert.Equal("COINS::1", Contents(goal.rewards));
    }

    /// <summary>
    /// The start as a fresh process: the tables it prints carry the setting.json of the data folder
    /// (settings version 7, in a file of versionCode 8), and the profile the player's id.
    /// </summary>
    [Fact]
    public void StartPrintsTheTablesWithSettingJsonAppliedAtBoot()
    {
        string data = TestSetup.NewFolder();
        // setting.json has versionCode 8 over settings version 7, so the boot must report 7, not
        // 8.
        File.WriteAllText(Path.Combine(data, "setting.json"), "{\"versionCode\":8,\"settings\":{\"version\":7,\"config\":{\"initialCards\":[\"spider\"]}}}");
        // The server folder provides 'user/profile' with userId 42 for the host to read.
        string server = TestSetup.ServerFolder(("user/profile", "{\"userId\":42}"));
        // Standard output and error are redirected so the host's lines can be read, which needs
        // UseShellExecute false.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // ArgumentList passes each argument as it is, so folder paths with spaces need no quoting.
        foreach (string argument in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data, "--server", server })
        {
            start.ArgumentList.Add(argument);
        }

        using (Process host = Process.Start(start))
        {
            var errors = new System.Text.StringBuilder();
            host.ErrorDataReceived += (sender, e) => errors.AppendLine(e.Data);
            // Standard error is read asynchronously while standard output is read to its end on
            // this thread, so neither pipe fills up and blocks the host.
            host.BeginErrorReadLine();
            string output = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120000));
            host.WaitForExit();   // the error lines are all read
            Assert.True(host.ExitCode == 0, output + errors);

            // Lines are split on '\n' and trimmed of '\r', so Windows line ends don't break the
            // exact matches.
            string[] lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Contains("settings version: 7", lines);
            Assert.Contains("player id: 42", lines);
            // Every public static property of GameDatas must appear exactly once as a "table Name:
            // " line, and none may say "not loaded".
            foreach (PropertyInfo table in typeof(GameDatas).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                string line = Assert.Single(lines, l => l.StartsWith("table " + table.Name + ": "));
                Assert.DoesNotContain("not loaded", line);
            }
            // The asset starts two cards; setting.json's config starts one.
            Assert.Equal(2, new GameDataConfig().InitialCards.Count);
            // The pattern needs InitialCards, any suffix without spaces, a space, then 1 followed
            // by a comma or the line's end.
            Assert.Matches(@"\bInitialCards\S* 1(,|$)", lines.Single(l => l.StartsWith("table configs: ")));
        }
    }

    // ---- reward JSON ----

    [Fact]
    public void RewardReadsTypeAmountAndIdsFromEveryIdKey()
    {
        // Ids are gathered from 'cards', 'customizationItems', 'rewardIds' and 'rewardId' in that
        // order, and the empty card id is dropped.
        var reward = new Reward(Json("{'rewardType':'cards','rewardAmount':3,'cards':['cat',''],'customizationItems':['hat_red'],'rewardIds':['x'],'rewardId':'y'}"));
        Assert.Equal((ResourceType.CARDS, 3), (reward.Type, reward.Amount));
        Assert.Equal(new[] { "cat", "hat_red", "x", "y" }, reward.Identifiers);

        // ToJson carries type, amount and ids through a round trip.
        var back = new Reward(reward.ToJson());
        Assert.Equal((ResourceType.CARDS, 3), (back.Type, back.Amount));
        Assert.Equal(reward.Identifiers, back.Identifiers);

        // An unknown type falls back to ResourceType.Player with amount 0 and no ids.
        var unknown = new Reward(Json("{'rewardType':'bogus'}"));
        Assert.Equal((ResourceType.Player, 0), (unknown.Type, unknown.Amount));
        Assert.Empty(unknown.Identifiers);
    }

    [Fact]
    public void GetAwardDatasReadsResourceContentsFromRewardJson()
    {
        // A row without an id gets an empty id, and null input yields an empty list rather than
        // null.
        List<ResourceContent> contents = GetAwardDatas.GetResourceContent(Json("{'a':[{'type':'GEMS','amount':5},{'type':'CARDS','id':'cat','amount':1}]}").GetArray("a"));
        Assert.Equal("GEMS::5,CARDS:cat:1", Contents(contents));
        Assert.Empty(GetAwardDatas.GetResourceContent(null));
    }

    // ---- outfit on a skeleton ----

    [Fact]
    public void OutfitPieceIsPutOnAndTakenOffItsSlots()
    {
        WithOutfit((handler, skeleton) =>
        {
            // hat_blue fills two slots, hat and hat_deco. Removing it clears both, while the scarf
            // on neck stays.
            handler.SetCustomizationItem("hat_blue");
            Assert.Equal(("hat_blue", "hat_blue_feather"), (Shown(skeleton, "hat"), Shown(skeleton, "hat_deco")));
            handler.SetCustomizationItem("scarf_green");
            handler.RemoveCustomizationItem("hat_blue");
            Assert.Equal((null, null, "scarf_green"), (Shown(skeleton, "hat"), Shown(skeleton, "hat_deco"), Shown(skeleton, "neck")));
        });
    }

    [Fact]
    public void ClothingOfTheSameCategoryReplacesTheOldPiece()
    {
        WithOutfit((handler, skeleton) =>
        {
            handler.SetCustomizationItem("hat_blue");
            handler.SetCustomizationItem("scarf_green");
            // Putting on hat_red takes hat_blue off entirely, its feather on hat_deco included,
            // and leaves the scarf alone.
            handler.SetCustomizationItem("hat_red");
            Assert.Equal(("hat_red", null, "scarf_green"), (Shown(skeleton, "hat"), Shown(skeleton, "hat_deco"), Shown(skeleton, "neck")));
        });
    }

    // ---- helpers ----

    static void WithOutfit(Action<CustomizationItemHandler, Spine.Skeleton> test)
    {
        // The scene's item list is initialized before any handler is made.
        SceneSingleton<CustomizationItemList>.Instance.init();
        // The object owns both renderer and handler, and it is destroyed immediately in finally,
        // so no skeleton carries over into the next test.
        var owner = new GameObject("outfit");
        try
        {
            var renderer = owner.AddComponent<Spine.Unity.SkeletonRenderer>();
            var handler = owner.AddComponent<CustomizationItemHandler>();
            // The handler is given the renderer whose skeleton the test reads back.
            handler.skeletonRenderer = renderer;
            test(handler, renderer.skeleton);
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(owner);
        }
    }

    static string Shown(Spine.Skeleton skeleton, string slot)
    {
        // An empty slot reads as null; the slot name has to exist on the skeleton for FindSlot to
        // find it.
        Spine.Attachment attachment = skeleton.FindSlot(slot).Attachment;
        return attachment == null ? null : attachment.Name;
    }

    static (int, Wallet.Currency, int) Cost(GameDataBoss.BossUpCost cost)
    {
        // The level is dropped so the cost compares as one tuple with expected values.
        return (cost.fragAmount, cost.otherType, cost.otherAmount);
    }

    /// <summary>JSON written with single quotes.</summary>
    static JSONObject Json(string json)
    {
        // Every single quote becomes a double quote, so text inside the JSON cannot contain an
        // apostrophe.
        return JSONObject.Parse(json.Replace('\'', '"'));
    }

    static string Contents(IEnumerable<ResourceContent> contents)
    {
        // Each content prints as type:id:amount, joined by commas; a missing id leaves two colons,
        // as in "GEMS::10".
        return string.Join(",", contents.Select(c => c.type + ":" + c.id + ":" + c.amount));
    }
}
