using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Monsu.JSON;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's profile (GameState and its parts), the wallet, hearts, loadouts, bosses,
/// avatars, achievements, the arena and the server requests behind them. A test works on a fresh
/// GameState; where the game reaches the shared one (answers loaded through NetworkRequestHandler,
/// the arena's heart check) a fresh one stands in for Singleton&lt;GameState&gt;.Instance during the
/// test. Whatever else a test sets (server folder, scene objects, modes, the shared achievement
/// manager's switch) is put back when it ends.
/// </summary>
public class ProfileTests : IDisposable
{
    /// <summary>
    /// Three ranked players and the chosen opponent, written with single quotes that Json turns
    /// into double quotes. A boss is "id,level" and the cards are "id,level" pairs joined by ';',
    /// so 'anubis,2' reads as boss anubis at level 2 and 'hornet,2;cat,3' gives cat level 3. User 7
    /// is the one MatchedArena loads as the player's own id.
    /// </summary>
    private const string MatchAnswer = @"{'list':[
        {'userId':9,'name':'nine','avatar':'a9','rank':5,'boss':'anubis,2','cards':'hornet,2;cat,3'},
        {'userId':7,'name':'me','avatar':'a7','rank':3},
        {'userId':4,'name':'four','avatar':'a4','rank':1}],
        'opponent':{'userId':9,'name':'nine','avatar':'a9','rank':5,'boss':'anubis,2','cards':'hornet,2;cat,3'}}";

    /// <summary>
    /// Reversal actions in the order they were registered. Later entries may depend on earlier ones
    /// still being in place, which is why Dispose walks the list backwards.
    /// </summary>
    private readonly List<Action> undo = new List<Action>();

    /// <summary>
    /// xUnit builds a new instance for every test, so this check runs before each one.
    /// </summary>
    public ProfileTests()
    {
        // The shared objects exist before anything a test makes: the first GameState made
        // becomes Singleton<GameState>.Instance.
        Assert.NotNull(Singleton<GameState>.Instance);
        Assert.NotNull(Singleton<GameController>.Instance);
    }

    /// <summary>
    /// xUnit calls this after each test, whether the test passed or failed.
    /// </summary>
    public void Dispose()
    {
        // Newest first. In QuietSharedListeners this means RunStarted is raised while the shared
        // manager is still switched off. In PromptBox the box is destroyed before the parts it
        // refers to.
        for (int i = undo.Count - 1; i >= 0; i--)
        {
            undo[i]();
        }
    }

    // ---- a new player and the profile from the server ----

    [Fact]
    public void NewPlayerHasFullHeartsAnEmptyWalletAndOnlyTheFirstCharacter()
    {
        // A GameState built directly, not the shared one, so nothing here touches the singleton.
        GameState state = new GameState();
        // The first entry of the character list is the character every new profile starts with.
        CharacterDefinition first = CharacterDefinitions.CharacterDefinitionsList[0];

        // Five is the full heart count for a new profile, the same cap the heart regeneration
        // theory checks.
        Assert.Equal(5, state.GameTickets.GetCurrentAmountInStorage());   // MaxRegeneratedStamina
        // Enum.GetValues covers every currency, including any added later, so each one must start
        // at zero.
        foreach (Wallet.Currency currency in Enum.GetValues(typeof(Wallet.Currency)))
        {
            Assert.Equal(0, state.Wallet.GetBalanceForCurrency(currency));
        }
        Assert.Equal(first.id, state.CurrentCharacter);
        Assert.Equal(1, state.OwnedCharacters.GetCharacterLevel(first.id));
        Assert.Equal(first.initialGrade, state.OwnedCharacters.GetCharacterGrade(first.id));
        Assert.Empty(state.cardManage.GetAllCard());
        Assert.Empty(state.bossManage.GetAllBoss());
        Assert.Empty(state.CurrentCards);
        Assert.Empty(state.CurrentBossCards);
        Assert.Equal(0, state.Consumables.GetConsumableCount(ConsumableType.dashBoostConsumable));
        Assert.Empty(state.mailHandle.GetMails());
        // No stage data has been loaded yet, so the first scene's level list does not exist at all
        // (null rather than empty).
        Assert.Null(state.pveHandler.GetSceneLevels(0, 0));
        Assert.False(state.isChildrensDayEventActive);
        Assert.False(state.ShowUnclaimMail || state.ShowUnclaimMainTask || state.ShowUnclaimAchievement);
    }

    [Fact]
    public void ProfileAnswerFromTheServerLoadsEverySection()
    {
        // The load goes into Singleton<GameState>.Instance, so the fresh state must stand in
        // before the answer is served and read.
        GameState state = StandIn(new GameState());
        // A fresh AdvertisementManager stands in too, so anything the load writes to the shared
        // one is undone when the test ends.
        StandIn(new AdvertisementManager());
        // Every time in the answer is built from the game clock, not the system clock, so the 25
        // minutes of heart regeneration and the event end times hold whatever offset the clock
        // has.
        DateTime now = TimeManager.Instance.GetCurrentTime();
        // A gorilla card is owned and chosen as a boss card before the load, so the test can show
        // that both the card list and the boss loadout are replaced rather than merged.
        state.cardManage.AddCard("gorilla", 1, 0, false);
        state.SelectBossCard("gorilla");
        // An unknown consumable type, an avatar without a definition, a duplicated achievement id
        // and a stage with no stars are mixed in to show that each section drops or collapses them
        // instead of failing. The signin date is the start of the day eight hours ahead of the
        // game clock, plus one second.
        Serve(("user/profile", @"{
            'ownedConsumables':[{'type':'dashBoostConsumable','amount':3},{'type':'bogus','amount':1}],
            'avatars':['hat_red','no_such_avatar'],
            'ownedBosses':[{'bossId':'anubis','level':2,'frags':7},{'bossId':'anubis1','level':1,'frags':0}],
            'ownedCards':[{'id':'cat','level':3,'amount':4,'slot_open':true},{'id':'hornet','level':1,'amount':0,'slot_open':false}],
            'gameState':{'restCoinDeal':4,'lastCoinDealTime':'" + ServerTime(now) + @"','restGem1Deal':1,'restGem2Deal':0,
                'lastGem1DealTime':'','lastGem2DealTime':'','pvpBoss':'anubis1,anubis','pvpCards':'hornet,1;cat,3;spider,2',
                'pvpRefreshs':2,'pvpLastRefresh':'" + ServerTime(now) + @"','GEMS':120,'COINS':3400,'POINTS':55,'LOLIPOPS':7,
                'CHAMPIONSHIPS':2,'hearts':2,'heartTime':'" + ServerTime(now.AddMinutes(-25)) + @"'},
            'notices':[{'id':'n1','icon':'Rank','title':'t','text':['a','b'],'attachment':[{'type':'GEMS','amount':5}]}],
            'stageData':[{'stageId':'1-1-2','stars':3,'dailyTimes':2,'runDate':'" + ServerTime(now) + @"','firstRewardsStatus':'2'},
                {'stageId':'2-1-1','stars':0,'dailyTimes':1,'runDate':'','firstRewardsStatus':'0'}],
            'chestStatus':{'0':[true,false,false]},
            'dailyGiftData':{'lastTime':''},
            'taskUnclaimEntry':{'unclaimMainTaskList':['m1'],'unclaimDailyTaskList':[],'unclaimAchievementList':['A001','A001']},
            'mails':2,
            'events':[{'id':'61','endTime':'" + ServerTime(now.AddDays(1)) + @"'}],
            'signinData':{'lastSigninDate':'" + ServerTime(now.AddHours(8).Date.AddSeconds(1)) + @"','signinCount':4},
            'advertisements':[{'id':'splash','count':1}]}"));

        // Null marks "not called yet", so the assert below can tell a callback that never ran
        // apart from one that returned false.
        bool? loaded = null;
        // The request goes through the controller's server handler, the same path the game uses.
        // The callback hands the parsed JSON to the same loader used after login.
        Singleton<GameController>.Instance.ServerHandler.DoRequest(new GenericRequest("user/profile"),
            json => loaded = NetworkRequestHandler.CheckResponseThenLoadGameState(json));
        Assert.Null(loaded);   // the answer comes on the next frame
        Frame();

        // The five balances are read in the order GEMS, COINS, POINTS, LOLIPOPS, CHAMPIONSHIPS to
        // match 120, 3400, 55, 7 and 2 in the answer.
        Assert.True(loaded);
        Assert.Equal(3, state.Consumables.GetConsumableCount(ConsumableType.dashBoostConsumable));
        // ActiveAvatar only works on owned avatars, as the avatar test shows, so filling slot 0
        // proves the load added hat_red to the owned set.
        state.OwnedAvatar.ActiveAvatar("hat_red");   // owned now
        Assert.Equal("hat_red", state.OwnedAvatar.activedAvatars[(AvatarSlot)0]);
        Assert.Equal(7, state.bossManage.GetBossFromId("anubis").frags);
        // pvpBoss lists "anubis1,anubis", and the first id becomes the equipped boss even though
        // anubis comes first in ownedBosses.
        Assert.Equal("anubis1", state.bossManage.GetCurrentBoss().bossId);   // the first of pvpBoss
        Assert.Equal(3, state.GetCardLevel("cat"));
        Assert.True(state.cardManage.GetCard("cat").slot_open);
        Assert.Equal(0, state.GetCardLevel("gorilla"));                     // the card list is replaced
        Assert.Equal(new[] { "hornet", "cat" }, state.CurrentBossCards);     // replaced; spider is not owned
        Assert.Equal(2, state.ArenaOffice.CurrentRefreshCount);
        Assert.Equal(new[] { 120, 3400, 55, 7, 2 }, new[] { Wallet.Currency.GEMS, Wallet.Currency.COINS, Wallet.Currency.POINTS,
            Wallet.Currency.LOLIPOPS, Wallet.Currency.CHAMPIONSHIPS }.Select(state.Wallet.GetBalanceForCurrency));
        Assert.Equal(4, state.GameTickets.GetCurrentAmountInStorage());       // 2, and 2 regenerated in 25 minutes
        Mail mail = Assert.Single(state.mailHandle.GetMails());
        Assert.Equal(new[] { "a", "b" }, mail.text);
        Assert.Equal(5, Assert.Single(mail.attachment).amount);
        // Stage "1-1-2" lands at index 1 of GetSceneLevels(0, 0), so stage ids are one-based while
        // the indexes are zero-based. Index 0 is filled with a zero-star entry to keep the list
        // dense.
        Assert.Equal(new[] { 0, 3 }, state.pveHandler.GetSceneLevels(0, 0).Select(l => l.stars));
        // The third argument is the same zero-based level index, so this reads dailyTimes 2 and
        // firstRewardsStatus '2' from stage "1-1-2".
        Assert.Equal(2, state.pveHandler.GetLevelCurrentDailyTimes(0, 0, 1));
        Assert.Equal(2, state.pveHandler.GetFirstRewarded(0, 0, 1));
        Assert.Null(state.pveHandler.GetSceneLevels(0, 1));                   // no stars: not kept
        Assert.Equal(new[] { true, false, false }, state.pveHandler.chestStatus[0]);
        Assert.Equal(new[] { "m1" }, state.UnclaimMainTaskIds);
        // The answer lists A001 twice, but only one entry is kept.
        Assert.Equal(new[] { "A001" }, state.UnclaimAchievementIds);
        Assert.True(state.ShowUnclaimMainTask && state.ShowUnclaimAchievement && !state.ShowUnclaimDailyTask);
        // The answer's 'mails' count of 2 is enough to raise the unclaimed-mail flag, even though
        // only one notice was loaded as a mail.
        Assert.True(state.ShowUnclaimMail);
        Assert.True(state.isChildrensDayEventActive);
        Assert.False(state.isChildrensDayGemEventActive);
        Assert.True(state.HasTodaySignined);
        Assert.Equal(4, state.CurrentSigninCount);
    }

    /// <summary>
    /// Three kinds of failure: no answer, an answer that is not JSON, and JSON that carries an
    /// error next to a gameState.
    /// </summary>
    [Theory]
    [InlineData(null)]   // no response file: the connection is lost
    [InlineData("not json")]
    [InlineData("{'error':'session expired','gameState':{'COINS':99,'hearts':1}}")]
    public void FailedProfileAnswerLeavesTheProfileAsItWas(string answer)
    {
        // Standing in here means a load that wrongly went through would show up as changed coins
        // or hearts on this state.
        GameState state = StandIn(new GameState());
        Serve(answer == null ? new (string, string)[0] : new[] { ("user/profile", answer) });

        bool? loaded = null;
        Singleton<GameController>.Instance.ServerHandler.DoRequest(new GenericRequest("user/profile"),
            json => loaded = NetworkRequestHandler.CheckResponseThenLoadGameState(json, true));
        Frame();

        // False rather than null: the callback must still run and report failure, not be skipped.
        Assert.False(loaded);
        // The third answer carries COINS 99, so a zero balance shows the error stops the whole
        // gameState from loading.
        Assert.Equal(0, state.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        Assert.Equal(5, state.GameTickets.GetCurrentAmountInStorage());
    }

    // ---- wallet ----

    [Fact]
    public void WalletBalanceChangesNeverGoBelowZeroAndAreReported()
    {
        // A bare Wallet is enough here: its rules do not depend on any singleton.
        Wallet wallet = new Wallet();
        var reported = new List<(Wallet.Currency, int)>();
        // Registered before the first SetBalanceForCurrency, yet the reported list starts at 150,
        // so setting a balance directly raises no report while modifying one does.
        wallet.WalletListeners += (currency, balance) => reported.Add((currency, balance));
        wallet.SetBalanceForCurrency(Wallet.Currency.COINS, 100);

        wallet.ModifyBalanceForCurrency(Wallet.Currency.COINS, 50);
        Assert.True(wallet.CanAfford(Wallet.Currency.COINS, 150));
        Assert.False(wallet.CanAfford(Wallet.Currency.COINS, 151));
        // 150 - 200 would be -50. The balance is clamped to 0 and the report carries 0.
        wallet.ModifyBalanceForCurrency(Wallet.Currency.COINS, -200);   // an overdraw spends all
        wallet.ModifyBalanceForCurrency(Wallet.Currency.GEMS, 0);       // no change, no report

        Assert.Equal(0, wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        Assert.Equal(new[] { (Wallet.Currency.COINS, 150), (Wallet.Currency.COINS, 0) }, reported);
    }

    [Fact]
    public void BossFragmentCountChangesWhenSetAgain()
    {
        Wallet wallet = new Wallet();
        // The value given is what is read back, so setting replaces the count rather than adding
        // to it.
        wallet.SetFrags("anubis", 9);
        Assert.Equal(9, wallet.GetFragsForBossId("anubis"));
    }

    [Theory]
    [InlineData(250, 3)]   // 100 coins a gem, rounded up
    [InlineData(200, 2)]
    [InlineData(1, 1)]
    [InlineData(0, 0)]
    public void CoinsCostTheirValueInGemsRoundedUp(int coins, int gems)
    {
        // With 100 coins to a gem rounded up, 250 → 2.5 → 3 and 1 → 0.01 → 1, while 0 costs
        // nothing.
        Assert.Equal(gems, new Wallet().GetExpenditure(coins));
    }

    /// <summary>
    /// In the GEMS row, 20 gems plus the extra 5 gives 25, and coins stay at the extra 10. In the
    /// COINS row, 300 coins plus 10 gives 310, and gems stay at 5.
    /// </summary>
    [Theory]
    [InlineData(Wallet.Currency.COINS, 300, 310, 5)]
    [InlineData(Wallet.Currency.GEMS, 20, 10, 25)]
    public void AffordablePurchaseCallsBackWithTheTotalsAndSpendsNothing(Wallet.Currency currency, int cost, int coinTotal, int gemTotal)
    {
        Wallet wallet = new Wallet();
        wallet.SetBalanceForCurrency(Wallet.Currency.COINS, 500);
        wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 20);
        var paid = new List<(int, int)>();

        // The last two arguments are extra coins and gems added to the totals passed to the
        // callback. Spending is left to the callback, which is why neither balance changes.
        wallet.TryPurchaseItem(currency, cost, (c, g) => paid.Add((c, g)), 10, 5);

        Assert.Equal(new[] { (coinTotal, gemTotal) }, paid);
        Assert.Equal(500, wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        Assert.Equal(20, wallet.GetBalanceForCurrency(Wallet.Currency.GEMS));
    }

    [Fact]
    public void CoinShortageOffersTheGapInGemsAndOnlyEnoughGemsBuyIt()
    {
        // The controller is the shared one, so its switch is saved and put back through undo.
        GameController controller = Singleton<GameController>.Instance;
        bool couldBuyGift = controller.CanBuyCoinsGift;
        controller.CanBuyCoinsGift = false;   // no gift tickets
        undo.Add(() => controller.CanBuyCoinsGift = couldBuyGift);
        // The shortage path may create a MonsuAnalytics object. Anything of that type created from
        // here on is destroyed when the test ends.
        RemoveMadeDuringTest("MonsuAnalytics");
        UI_promptBox prompt = PromptBox();
        Wallet wallet = new Wallet();
        wallet.SetBalanceForCurrency(Wallet.Currency.COINS, 150);
        wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 2);
        var paid = new List<(int, int)>();

        // A gem purchase made during a run that cannot be afforded must not call back. Paid is
        // still checked as empty after the next steps.
        wallet.TryPurchaseItem(Wallet.Currency.GEMS, 3, (c, g) => paid.Add((c, g)), 0, 0, true);   // in a run
        // 400 coins wanted and 150 held leaves a 250-coin gap, which the prompt prices at 3 gems.
        wallet.TryPurchaseItem(Wallet.Currency.COINS, 400, (c, g) => paid.Add((c, g)));
        Assert.Equal("3", prompt.resourceAmount.text);   // 250 coins missing
        // The button offers to pay the gap in gems. With 2 gems against 3 needed, it shows the
        // lack-of-gems title instead of buying.
        prompt.btn.onClick.Invoke();                       // pay them in gems: 2 are too few
        Assert.Empty(paid);
        // Read through the Text beside the Translatable, since that is where the prompt writes its
        // title.
        Assert.Equal(Translatable.GetTranslation("PromptBox.Title.LackGems"), TextOf(prompt.tittle));

        // Five gems now cover the 3-gem gap, so the same prompt flow completes.
        wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 5);
        wallet.TryPurchaseItem(Wallet.Currency.COINS, 400, (c, g) => paid.Add((c, g)));
        prompt.btn.onClick.Invoke();

        // The callback gets the coins the player holds (150), not the 400 asked for, plus the
        // 3-gem gap. The balances stay as they were because spending is again left to the
        // callback.
        Assert.Equal(new[] { (150, 3) }, paid);            // the coins held and the gap in gems
        Assert.Equal(150, wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        Assert.Equal(5, wallet.GetBalanceForCurrency(Wallet.Currency.GEMS));
    }

    // ---- hearts ----

    [Theory]
    [InlineData(2, 25 * 60, 4)]        // one heart every 10 minutes
    [InlineData(0, 599, 0)]
    [InlineData(1, 24 * 3600, 5)]      // up to the cap of 5
    [InlineData(8, 24 * 3600, 8)]      // bought above the cap: kept, none regenerated
    public void HeartsRegenerateOneAnIntervalUpToTheCap(int hearts, int secondsAgo, int expected)
    {
        // A new GameState's heart storage, using the shared TimeManager clock for "now".
        RegeneratingStorage tickets = new GameState().GameTickets;

        // The time is written in the server's format, so SetData parses it the same way the
        // profile load does. Seconds ago are counted back from the game clock.
        tickets.SetData(ServerTime(TimeManager.Instance.GetCurrentTime().AddSeconds(-secondsAgo)), hearts);

        // In the first row, 2 hearts plus 25 minutes divided by 10 (2 full intervals) gives 4. In
        // the second, 599 seconds is one second short of an interval, so 0 stays 0.
        Assert.Equal(expected, tickets.GetCurrentAmountInStorage());
        // The storage can afford exactly its current amount and no more, so CanAfford uses the
        // same regenerated count.
        Assert.True(tickets.CanAfford(expected));
        Assert.False(tickets.CanAfford(expected + 1));
    }

    // ---- loadout, cards and characters ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OnlyOwnedCardsAreSelectedAndEachOnlyOnce(bool bossCards)
    {
        // Only cat is owned. Hornet exists as a card definition but not in this profile.
        GameState state = new GameState();
        state.cardManage.AddCard("cat", 1, 0, false);
        // The same steps run against either loadout. Method group conversion binds the delegates
        // to this state.
        Func<string, bool> select = bossCards ? state.SelectBossCard : state.SelectCard;
        Func<string, bool> unselect = bossCards ? state.UnselectBossCard : state.UnselectCard;
        // The list is taken by reference, so it shows every change the select and unselect calls
        // make.
        List<string> selected = bossCards ? state.CurrentBossCards : state.CurrentCards;

        Assert.False(select("hornet"));   // not owned
        Assert.True(select("cat"));
        Assert.False(select("cat"));
        Assert.Equal(new[] { "cat" }, selected);
        // The concatenation holds one card in total, so selecting in one loadout left the other
        // empty.
        Assert.Single(state.CurrentCards.Concat(state.CurrentBossCards));   // the other loadout is apart
        Assert.True(unselect("cat"));
        // Unselecting a card that is no longer in the loadout reports false and leaves the list as
        // it is.
        Assert.False(unselect("cat"));
        Assert.Empty(selected);
    }

    /// <summary>
    /// Columns are card, attribute index, level (-1 reads the owned level) and the boss side. Only
    /// hornet is owned, at level 3.
    /// </summary>
    [Theory]
    [InlineData("hornet", 3, -1, false, 3f)]   // the owned level 3: Damage 1 +1 +1
    [InlineData("hornet", 3, 99, false, 7f)]   // levels above 6 read level 6
    [InlineData("hornet", 1, -1, true, 6f)]    // the boss side: Boss参数2 4 +1 +1
    [InlineData("hornet", 0, 6, false, 3f)]    // an attribute without upgrades keeps its base
    [InlineData("cat", 0, -1, false, 0f)]      // not owned
    [InlineData("hornet", -1, 3, false, 0f)]   // no attribute
    public void CardAttributeGrowsWithTheCardLevel(string card, int attribute, int level, bool boss, float expected)
    {
        GameState state = new GameState();
        // Hornet owned at level 3 is the level the -1 rows fall back to.
        state.cardManage.AddCard("hornet", 3, 0, false);

        Assert.Equal(expected, state.CalculateCardAttribute(card, attribute, level, boss));
        // The maximum card level is 6, the point where the level-99 row stops growing.
        Assert.Equal(6, state.GetCardsMaxLevel());
    }

    /// <summary>
    /// Columns are skill index on the first character, character level, grade and the expected
    /// value. A locked skill gives 0, not its base.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 1, 1f)]    // Coin, unlocked at grade 1 from level 1
    [InlineData(0, 5, 1, 5f)]
    [InlineData(0, 30, 3, 10f)]  // capped at the last value
    [InlineData(1, 13, 1, 0f)]   // FeverCharge is locked below grade 2
    [InlineData(1, 13, 2, 8f)]   // grade 2 counts from level 10
    [InlineData(1, 5, 2, 0f)]
    public void CharacterSkillValueFollowsLevelAndGrade(int skill, int level, int grade, float expected)
    {
        // Named bao here only for readability; it is the first character in the list.
        CharacterDefinition bao = CharacterDefinitions.CharacterDefinitionsList[0];

        // A fresh GameState is enough, since the value depends only on the skill definition and
        // the level and grade passed in.
        Assert.Equal(expected, new GameState().GetCharacterSkillValue(bao.skills[skill], level, grade));
    }

    [Fact]
    public void SkillAddupIsTheSelectedCharactersSkillsOfOneEffectAsAFraction()
    {
        // The current character of a new profile is the first character, whose values the previous
        // theory covers.
        GameState state = new GameState();
        // Level 13, grade 2 gives Coin 10 (from the capped value) and FeverCharge 8, per the skill
        // theory.
        state.OwnedCharacters.SetCharacterData(state.CurrentCharacter, 13, 2);

        // Skill values are percentages read as fractions: 10 → 0.10 and 8 → 0.08, compared to four
        // decimal places.
        Assert.Equal(0.10f, state.GetTotalAddup(SkillEffectDefinition.EffectType.Coin), 4);
        Assert.Equal(0.08f, state.GetTotalAddup(SkillEffectDefinition.EffectType.FeverCharge), 4);
        // No skill of the character has the distance effect, so the sum is zero.
        Assert.Equal(0f, state.GetTotalAddup(SkillEffectDefinition.EffectType.DistanceScore));
    }

    // ---- bosses and avatars ----

    [Fact]
    public void BossesAreAddedOnceUpgradedAndEquipped()
    {
        // A boss manager taken from a new GameState, which starts with no bosses.
        BossManage bosses = new GameState().bossManage;

        bosses.AddBoss("anubis", 1, 3);
        // A second AddBoss for an owned id changes neither level nor fragments, so it cannot be
        // used to update a boss.
        bosses.AddBoss("anubis", 4, 9);   // already owned: kept as it was
        bosses.AddBoss("anubis1", 2, 0);
        Assert.Equal((1, 3), (bosses.GetBossFromId("anubis").bossLv, bosses.GetBossFromId("anubis").frags));
        // BossUpgrade sets the new level and fragment count outright. It does not add to the
        // existing values.
        bosses.BossUpgrade("anubis", 2, 1);
        bosses.EquipBoss("anubis1");

        Assert.Equal((2, 1), (bosses.GetBossFromId("anubis").bossLv, bosses.GetBossFromId("anubis").frags));
        // The equipped boss is the same object the manager stores for that id.
        Assert.Same(bosses.GetBossFromId("anubis1"), bosses.GetCurrentBoss());
        Assert.Null(bosses.GetBossFromId("anubis2"));
        // GetAllBoss order is not relied on, so the ids are sorted before comparing.
        Assert.Equal(new[] { "anubis", "anubis1" }, bosses.GetAllBoss().Select(b => b.bossId).OrderBy(id => id));
    }

    [Fact]
    public void NoBossIsCurrentBeforeOneIsEquipped()
    {
        Assert.Null(new GameState().bossManage.GetCurrentBoss());
    }

    [Fact]
    public void EachSlotHoldsOneActiveOwnedAvatar()
    {
        // A standalone manager; avatar definitions decide which slot each id fills.
        AvatarManager avatars = new AvatarManager();
        avatars.AddAvatar("hat_red");
        avatars.AddAvatar("hat_blue");
        avatars.AddAvatar("scarf_green");
        // An id with no definition is ignored, so it can be neither owned nor activated.
        avatars.AddAvatar("no_such_avatar");   // no definition: not owned

        avatars.ActiveAvatar("hat_red");
        avatars.ActiveAvatar("scarf_green");
        // Activating an avatar replaces whatever was active in its slot.
        avatars.ActiveAvatar("hat_blue");       // the same slot as hat_red
        avatars.ActiveAvatar("no_such_avatar");
        Assert.Equal("hat_blue", avatars.activedAvatars[(AvatarSlot)0]);
        Assert.Equal("scarf_green", avatars.activedAvatars[(AvatarSlot)1]);

        // ClearAvatars empties the owned set but leaves the active slots as they were, which the
        // asserts below rely on.
        avatars.ClearAvatars();
        avatars.ActiveAvatar("hat_red");        // no longer owned
        // Deactivating still empties slot 1 even after the clear, leaving an empty string rather
        // than removing the key.
        avatars.DeactiveAvatar("scarf_green");
        Assert.Equal("hat_blue", avatars.activedAvatars[(AvatarSlot)0]);
        Assert.Equal(string.Empty, avatars.activedAvatars[(AvatarSlot)1]);
        // The dictionary keeps one entry per slot, so two slots give two entries.
        Assert.Equal(2, avatars.activedAvatars.Count);
    }

    // ---- achievements ----

    [Fact]
    public void EachAchievementCountsOnlyItsOwnEventsOncePerEvent()
    {
        // A private manager with the shared one switched off, so only this manager counts the
        // events below.
        AchievementManager achievements = FreshAchievements();
        // Initializing again must not register a second set of listeners. Otherwise every count
        // below would double.
        achievements.InitializeAchievements();   // activated again, as after every progress load

        Raise(GameEvent.GoldDiamondCollected);
        Raise(GameEvent.CopperDiamondCollected);
        Raise(GameEvent.SilverDiamondCollected);
        Raise(GameEvent.StompableKilled);
        // RunDone carries the run's figures as a dictionary, and distance achievements add
        // "runningDistance".
        Raise(GameEvent.RunDone, new Dictionary<string, int> { { "runningDistance", 300 } });
        Raise(GameEvent.CardEffect, GameEventString.WitchSheep);
        // HornetAttack is a card effect no achievement counts here, so A007 stays at 1 from the
        // witch's sheep alone.
        Raise(GameEvent.CardEffect, GameEventString.HornetAttack);
        // Two new card ids count as 2 toward A004.
        Raise(GameEvent.ReceiveNewCards, new HashSet<string> { "cat", "hornet" });

        // A001 distance, A002 distance after A001, A003 diamonds, A004 cards, A005 soldiers,
        // A006 bosses, A007 the witch's sheep.
        Assert.Equal(new[] { 300, 0, 3, 2, 1, 0, 1 },
            new[] { "A001", "A002", "A003", "A004", "A005", "A006", "A007" }.Select(id => achievements.GetAchievement(id).CurrentCount));
    }

    [Fact]
    public void AchievementCompletesAtItsGoalOnceAndStartsTheNextOfItsChain()
    {
        // A001 and A002 form a chain: A002 counts only once A001 is completed.
        AchievementManager achievements = FreshAchievements();
        var completed = new List<string>();
        achievements.AchievementCompletedListeners += a => completed.Add(a.Id);
        Achievement first = achievements.GetAchievement("A001");
        Achievement second = achievements.GetAchievement("A002");

        // 600 is short of A001's goal of 1000, so nothing can be claimed yet.
        Raise(GameEvent.RunDone, new Dictionary<string, int> { { "runningDistance", 600 } });
        Assert.False(achievements.canClaimAchievement());
        // 600 + 500 = 1100 crosses the goal. The whole 500 is counted even though only 400 was
        // needed.
        Raise(GameEvent.RunDone, new Dictionary<string, int> { { "runningDistance", 500 } });   // goal 1000
        Assert.True(first.IsAchievementCompleted);
        Assert.True(second.IsActive);
        // The next achievement starts at zero and does not inherit the 100 past A001's goal.
        Assert.Equal(0, second.CurrentCount);
        // After completion A001 no longer counts, so this 200 goes to A002 alone and A001 stays at
        // 1100.
        Raise(GameEvent.RunDone, new Dictionary<string, int> { { "runningDistance", 200 } });

        // A001 is reported once, even though a further RunDone arrived after it completed.
        Assert.Equal(new[] { "A001" }, completed);
        Assert.Equal((1100, 200), (first.CurrentCount, second.CurrentCount));
        Assert.True(achievements.canClaimAchievement());
    }

    [Fact]
    public void AchievementsAreFetchedAndClaimedThroughTheServerWhichMayRefuse()
    {
        // Claim answers carry a gameState that is loaded into the shared profile, so a fresh one
        // stands in.
        GameState state = StandIn(new GameState());
        AchievementManager achievements = FreshAchievements();
        RemoveMadeDuringTest("MonsuAnalytics");
        // The fetch lists A003 unclaimed, A001 already claimed, and an id with no definition that
        // must be skipped. The claim answer returns updated tasks, a reward and a coin balance.
        Serve(("task/getachievement", "{'taskList':[{'taskId':'A003','progress':500,'claimed':false},"
                + "{'taskId':'A001','progress':1000,'claimed':true},{'taskId':'gone','progress':1,'claimed':false}]}"),
            ("task/claimachievement", "{'result':'ok','tasks':[{'taskId':'A003','progress':500,'claimed':true},"
                + "{'taskId':'A001','progress':1000,'claimed':true}],'rewards':[{'type':'COINS','amount':300}],'gameState':{'COINS':800}}"));
        // A local stomp counted before the fetch is replaced, not added to, by the server's
        // progress.
        Raise(GameEvent.StompableKilled);   // local progress gives way to the server's

        bool fetched = false;
        achievements.GetAchievements(ok => fetched = ok);
        Frame();
        Assert.True(fetched);
        Assert.Equal(0, achievements.GetAchievement("A005").CurrentCount);
        Assert.True(achievements.GetAchievement("A003").IsAchievementCompleted);
        Assert.True(achievements.GetAchievement("A001").IsAchievementClaimed);
        // A002 becomes active once its prerequisite A001 is shown as claimed, even though the
        // answer does not list A002.
        Assert.True(achievements.GetAchievement("A002").IsActive);   // its prerequisite is done
        Assert.True(achievements.canClaimAchievement());

        string result = null;
        List<ResourceContent> rewards = null;
        achievements.ClaimAchievement("A003", (r, list) => { result = r; rewards = list; });
        Frame();

        // The request body names the achievement being claimed.
        Assert.Equal("A003", LastSent("task/claimachievement").GetString("achievementId"));
        Assert.Equal("ok", result);
        Assert.Equal((ResourceType.COINS, 300), rewards.Select(c => (c.type, c.amount)).Single());
        Assert.True(achievements.GetAchievement("A003").IsAchievementClaimed);
        Assert.False(achievements.canClaimAchievement());
        Assert.Equal(800, state.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS));

        // Serving again swaps the response folder. This answer carries rewards next to the error,
        // yet the callback must get no list.
        Serve(("task/claimachievement", "{'error':'already claimed','rewards':[{'type':'COINS','amount':300}]}"));
        achievements.ClaimAchievement("A003", (r, list) => { result = r; rewards = list; });
        Frame();
        // A refused claim reports the fixed string "other Error" with a null reward list.
        Assert.Equal(("other Error", (List<ResourceContent>)null), (result, rewards));
    }

    // ---- arena ----

    [Theory]
    [InlineData(true, 600f, false, 1)]
    [InlineData(true, 1300f, false, 0)]   // killed after twenty minutes
    [InlineData(false, 600f, false, 0)]
    [InlineData(true, 600f, true, -1)]    // given up
    public void ArenaMatchFromTheReadyScreenRunsThroughTheServerAndIsWonOnlyByABossKillInsideTwentyMinutes(bool bossKilled, float runSeconds, bool quit, int result)
    {
        // The start answer's timeStamp must be sent back with the end request. The end answer sets
        // coins to 100 through its gameState.
        Serve(("pvp/match", MatchAnswer), ("pvp/level/start", "{'timeStamp':'T42'}"),
            ("pvp/level/end", "{'coinDelta':100,'rankDelta':2,'gameState':{'COINS':100}}"));
        // A Loading component is in the scene so the run's end can be seen clearing the way for
        // the next scene load.
        Loading loading = InScene<Loading>();
        ArenaHandler arena = MatchedArena();
        // NearbyPlayers are sorted by rank, even though the answer lists ranks 5, 3 and 1.
        Assert.Equal(new[] { 1, 3, 5 }, arena.NearbyPlayers.Select(p => p.rankInfo.rank));
        Assert.Equal("me", arena.CurrentPlayerRank.name);   // user 7, the profile's id
        Assert.Equal(("anubis", 2, 3), (arena.CurrentOpponent.bossId, arena.CurrentOpponent.bossLevel, arena.CurrentOpponent.bossCards["cat"]));

        // BeginGame on the ready screen starts the arena run. The start request is sent before the
        // scene changes.
        ReadyScreen().BeginGame();
        Frame();
        JSONObject start = LastSent("pvp/level/start");
        // Source rank 3 is the player's own (user 7) and destination rank 5 is the opponent's.
        // JSON numbers come back as doubles.
        Assert.Equal(new[] { 3.0, 5.0, 9.0 }, new[] { "srcRank", "dstRank", "opponentId" }.Select(key => start.GetNumber(key)));
        Assert.Equal("Running", Singleton<GameController>.Instance.SceneToLoad);
        // Cleared here so the assert at the end shows the end answer set it again.
        loading.IsReadyToLoadScene = false;
        if (bossKilled)
        {
            Raise(GameEvent.BossKilled);
        }
        if (quit)
        {
            // Objects of type RunTimer that appear while the in-game controller is set up are
            // removed after the test.
            RemoveMadeDuringTest("RunTimer");
            IngameController run = InScene<IngameController>();
            // RunTime is set through reflection so the abort carries the row's run time.
            typeof(RunTimer).GetProperty("RunTime").SetValue(run.runTimer, runSeconds);
            // Giving up sends result -1 and distance 0 whatever else happened.
            Singleton<GameController>.Instance.RunningAborted();
        }
        else
        {
            // The third argument, 1500, is the distance sent in the end request. runSeconds
            // decides whether a boss kill came inside 1200 seconds.
            Singleton<GameController>.Instance.RunningDone(20, 30, 1500, 2, runSeconds, 4000);
        }
        Frame();

        JSONObject end = LastSent("pvp/level/end");
        // 1 only for a boss kill within twenty minutes, 0 for a late kill or no kill, -1 for
        // giving up.
        Assert.Equal(result, (int)end.GetNumber("result"));
        Assert.Equal(("T42", 9.0, quit ? 0 : 1500.0), (end.GetString("timeStamp"), end.GetNumber("opponentId"), end.GetNumber("distance")));
        Assert.Equal(result == 1, arena.LastPVPResult.win);
        // The used time is this run's time in every row, whether the run ended or was given up.
        Assert.Equal(runSeconds, arena.LastPVPResult.usedTime.TotalSeconds);   // this run's time, given up or not
        Assert.Equal((100, 2, "nine"), (arena.LastPVPResult.coinDelta, arena.LastPVPResult.rankDelta, arena.LastPVPResult.opponentName));
        Assert.Equal(100, Singleton<GameState>.Instance.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        Assert.True(loading.IsReadyToLoadScene);
    }

    [Fact]
    public void PracticeEndsItsBossKillListenerWithTheRun()
    {
        Serve(("pvp/match", MatchAnswer));
        ArenaHandler arena = MatchedArena();

        // Try starts a practice run of the arena level without a start request.
        ReadyScreen().Try();
        Assert.Equal("Running", Singleton<GameController>.Instance.SceneToLoad);
        Singleton<GameController>.Instance.RunningDone(0, 0, 100, 0, 30f, 50);
        // Raised after the run has ended, so PvPBossKilled staying false shows the practice run
        // stopped listening with the run.
        Raise(GameEvent.BossKilled);

        Assert.False(arena.PvPBossKilled);
    }

    [Fact]
    public void ArenaStartWithoutHeartsOffersHeartsAndSendsNothing()
    {
        Serve(("pvp/match", MatchAnswer), ("pvp/level/start", "{'timeStamp':'T42'}"));
        UIManage ui = InScene<UIManage>();
        // The heart-purchase view is a bare inactive object, so its becoming active is the only
        // effect checked.
        ui.strengthBuyView = InScene<Transform>().gameObject;
        ui.strengthBuyView.SetActive(false);
        ArenaHandler arena = MatchedArena();
        // Zero hearts as of now; none regenerate within the test.
        Singleton<GameState>.Instance.GameTickets.SetData(ServerTime(TimeManager.Instance.GetCurrentTime()), 0);
        // The request count before the start, so any request sent by RequestStart would show up.
        int sent = GameServer.ReceivedRequests.Count;

        arena.RequestStart();
        Frame();

        Assert.Equal(sent, GameServer.ReceivedRequests.Count);
        Assert.True(ui.strengthBuyView.activeSelf);
        // No scene was queued, so no run began.
        Assert.Null(Singleton<GameController>.Instance.SceneToLoad);
    }

    [Fact]
    public void ArenaStartRefusedByTheServerSaysWhyAndStartsNoRun()
    {
        // An errorMsg in the start answer refuses the match. The text "lock failed" maps to its
        // own prompt.
        Serve(("pvp/match", MatchAnswer), ("pvp/level/start", "{'errorMsg':'lock failed'}"));
        UI_promptBox prompt = PromptBox();
        ArenaHandler arena = MatchedArena();

        arena.RequestStart();
        Frame();
        // Raised after the refusal, to show no kill listener was added.
        Raise(GameEvent.BossKilled);

        // The second argument to GetTranslation is passed as the game passes it for this prompt.
        Assert.Equal(Translatable.GetTranslation("PromptBox.Content.PVP_LockFailed", false), TextOf(prompt.context));
        Assert.Null(Singleton<GameController>.Instance.SceneToLoad);
        Assert.False(arena.PvPBossKilled);   // no match: the kill is not listened for
    }

    [Fact]
    public void RankingListsTheTopPlayersInRankOrder()
    {
        ArenaHandler arena = StandIn(new GameState()).ArenaOffice;
        Serve(("pvp/top", "{'tops':[{'rank':3,'userId':30,'name':'c','avatar':'x','country':'cn'},"
            + "{'rank':1,'userId':10,'name':'a','avatar':'x','country':'cn'},{'rank':2,'userId':20,'name':'b','avatar':'x','country':'de'}]}"));

        bool? ranked = null;
        arena.RequestRanking(ok => ranked = ok);
        Frame();

        Assert.True(ranked);
        // The answer lists ranks 3, 1, 2, and TopPlayers holds them sorted by rank.
        Assert.Equal(new[] { (1, "a"), (2, "b"), (3, "c") }, arena.TopPlayers.Select(p => (p.rank, p.name)));
    }

    // ---- time, gifts, event flags ----

    [Fact]
    public void ServerTimeOffsetMovesTheGameClock()
    {
        // A private clock, so moving it leaves every other test's time alone.
        TimeManager clock = new TimeManager();   // not the shared clock
        DateTime server = DateTime.UtcNow.AddMinutes(-90);

        // The clock stores the gap between the given server time and the device's, and shows it in
        // every later time it reports.
        clock.NormalizeTimeFromServerTime(server);

        // A 90-minute offset within ±0.02 minutes (1.2 seconds) of slack for the time the call
        // takes.
        Assert.InRange(clock.GetServerTimeDelta().TotalMinutes, -90.02, -89.98);
        Assert.InRange((clock.GetCurrentTime() - server).TotalSeconds, 0, 1);
    }

    [Fact]
    public void GiftRequestToAFriendWaitsAnHourBeforeTheNext()
    {
        TimeManager clock = new TimeManager();
        // The handler reads cooldowns from the private clock, so moving that clock moves them.
        GiftRequestHandler gifts = new GiftRequestHandler(clock);
        SocialUserInformation friend = new SocialUserInformation(SocialUserInformation.SocialNetworkIdentifier.WECHAT, "f1");
        Serve(("social/giftrequest", "{}"));
        // Counts only gift requests, since other tests may have sent other paths earlier.
        Func<int> sent = () => GameServer.ReceivedRequests.Count(r => r.Path == "social/giftrequest");
        int before = sent();

        gifts.SendGiftRequestToUser(friend);
        // A different object for the same network and id is blocked, so the cooldown is keyed by
        // who the friend is, not by the object.
        gifts.SendGiftRequestToUser(new SocialUserInformation(SocialUserInformation.SocialNetworkIdentifier.WECHAT, "f1"));
        Frame();
        Assert.Equal(before + 1, sent());
        Assert.Equal("f1", LastSent("social/giftrequest").GetString("friendId"));
        // Another friend is not on cooldown, so the cooldown is per friend.
        Assert.False(gifts.HasCooldownActive(new SocialUserInformation(SocialUserInformation.SocialNetworkIdentifier.WECHAT, "f2")));
        // Setting the offset again replaces the previous one: the clock now runs 59 minutes ahead,
        // still inside the hour.
        clock.NormalizeTimeFromServerTime(DateTime.UtcNow.AddMinutes(59));
        Assert.True(gifts.HasCooldownActive(friend));

        // At 61 minutes ahead the hour has passed, so the same friend can be asked again.
        clock.NormalizeTimeFromServerTime(DateTime.UtcNow.AddMinutes(61));
        gifts.SendGiftRequestToUser(friend);
        Frame();
        Assert.Equal(before + 2, sent());
    }

    [Fact]
    public void EventIsOnUntilItsEndTimeAndEachLoadReplacesTheEvents()
    {
        EventFlagsHolder flags = new EventFlagsHolder();
        DateTime now = TimeManager.Instance.GetCurrentTime();
        string ends = ServerTime(now.AddDays(1));

        // An event can be an object with an end time or a bare id string. One event ended
        // yesterday and one ends tomorrow.
        flags.LoadFromJson(JsonArray("[{'id':'61','endTime':'" + ends + "'},{'id':'61s','endTime':'" + ServerTime(now.AddDays(-1)) + "'},'open']"));
        Assert.True(flags.IsEventActive("61"));
        Assert.False(flags.IsEventActive("61s"));
        Assert.True(flags.IsEventActive("open"));   // no end time
        Assert.False(flags.IsEventActive("none"));
        // The end time is the parsed string, compared with InvariantCulture parsing so it does not
        // depend on the machine's culture.
        Assert.Equal(DateTime.Parse(ends, CultureInfo.InvariantCulture), flags.GetEventEndTime("61"));
        // A bare id has no end time, so the default DateTime is returned rather than an error.
        Assert.Equal(default(DateTime), flags.GetEventEndTime("open"));

        // The second load keeps only '61s', now without an end time, so '61' is gone and '61s'
        // counts as active.
        flags.LoadFromJson(JsonArray("['61s']"));
        Assert.False(flags.IsEventActive("61"));
        Assert.True(flags.IsEventActive("61s"));
    }

    // ---- helpers ----

    private static string Json(string text)
    {
        // Every single quote becomes a double quote, so no value in these answers may contain an
        // apostrophe.
        return text.Replace('\'', '"');
    }

    private static JSONArray JsonArray(string text)
    {
        // The JSON is wrapped in an object under key "a" and read back out, so the array goes
        // through JSONObject.Parse.
        return JSONObject.Parse(Json("{'a':" + text + "}")).GetArray("a");
    }

    private static string ServerTime(DateTime time)
    {
        // The server's time layout: 24-hour clock, no zone, InvariantCulture so the machine's
        // culture cannot change the digits.
        return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>One frame, in which the server's answers arrive; none of the game's code may throw in it.</summary>
    private static void Frame()
    {
        // The engine loop records exceptions instead of throwing them, so the count before the
        // step is compared with the count after.
        int thrown = EngineLoop.Exceptions.Count;
        EngineLoop.Step();
        Assert.Equal(thrown, EngineLoop.Exceptions.Count);
    }

    private static void Raise(GameEvent e, object data = null)
    {
        // Goes through the shared EventController, so every registered listener sees the event,
        // including the shared achievement manager unless it is switched off.
        Singleton<EventController>.Instance.EventOccurred(e, data);
    }

    private static JSONObject LastSent(string path)
    {
        // The newest request to that path. Last throws if none was sent, which fails the test with
        // a clear cause.
        return JSONObject.Parse(GameServer.ReceivedRequests.Last(r => r.Path == path).Body);
    }

    /// <summary>The server answers the paths from response files until the test ends.</summary>
    private void Serve(params (string path, string json)[] answers)
    {
        // Each answer becomes a response file under its path after the quote swap. A later Serve
        // replaces the whole folder, so earlier answers are gone.
        GameServer.ResponseFolder = TestSetup.ServerFolder(answers.Select(a => (a.path, Json(a.json))).ToArray());
        // Null leaves no response folder; each Serve adds one such reset.
        undo.Add(() => GameServer.ResponseFolder = null);
    }

    /// <summary>stand is Singleton&lt;T&gt;.Instance until the test ends.</summary>
    private T StandIn<T>(T stand) where T : class, new()
    {
        // The singleton's backing field is private static, so it is found by name through
        // reflection.
        FieldInfo field = typeof(Singleton<T>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
        // Reading Instance first makes sure the shared object exists and is the one put back, not
        // a null.
        object shared = Singleton<T>.Instance;
        field.SetValue(null, stand);
        // The shared object is put back as it is, keeping any change made to it during the test.
        undo.Add(() => field.SetValue(null, shared));
        return stand;
    }

    /// <summary>
    /// The shared achievement manager counts none of the test's events; the run's tally
    /// (EventCollectorInGame), which counts them too, starts again after the test.
    /// </summary>
    private void QuietSharedListeners()
    {
        // Events raised in a test reach the shared manager too, so its switch is turned off.
        AchievementManager shared = AchievementManager.Instance;
        bool sharedCounts = shared.EnableAchievementsUpdate;
        shared.EnableAchievementsUpdate = false;
        undo.Add(() => shared.EnableAchievementsUpdate = sharedCounts);
        // Registered after the restore, so it runs first in Dispose, raising RunStarted while the
        // shared manager is still switched off.
        undo.Add(() => Raise(GameEvent.RunStarted));
    }

    /// <summary>A manager of its own, built from the asset as the game builds it.</summary>
    private AchievementManager FreshAchievements()
    {
        QuietSharedListeners();
        // Built from the asset like the shared one, but counting only while this test switches it
        // on.
        AchievementManager fresh = new AchievementManager();
        fresh.EnableAchievementsUpdate = true;
        // Registered after QuietSharedListeners, so Dispose switches this manager off before
        // RunStarted is raised.
        undo.Add(() => fresh.EnableAchievementsUpdate = false);
        return fresh;
    }

    /// <summary>
    /// A fresh profile for the shared one, matched through pvp/match against user 9 (rank 5) as
    /// user 7 (rank 3, the id of its profile answer), in the arena mode; the controller's run state
    /// is put back after.
    /// </summary>
    private ArenaHandler MatchedArena()
    {
        GameState state = StandIn(new GameState());
        GameController controller = Singleton<GameController>.Instance;
        // Both properties are read and restored through reflection, and the values saved here go
        // back in undo.
        PropertyInfo scene = typeof(GameController).GetProperty("SceneToLoad");
        PropertyInfo runTime = typeof(GameController).GetProperty("LastRunTime");
        // Both the controller and static game-mode and world state are saved in one tuple, so the
        // undo can restore each item.
        var saved = (controller.UserID, scene.GetValue(controller), runTime.GetValue(controller), GameController.CurrentGameMode,
            GameController.CurrentShotcut, GameInitializer.currentWorldType, GameInitializer.BossPrefab);
        undo.Add(() =>
        {
            controller.UserID = saved.Item1;
            scene.SetValue(controller, saved.Item2);
            runTime.SetValue(controller, saved.Item3);
            GameController.CurrentGameMode = saved.Item4;
            GameController.CurrentShotcut = saved.Item5;
            GameInitializer.currentWorldType = saved.Item6;
            GameInitializer.BossPrefab = saved.Item7;
        });
        RemoveMadeDuringTest("MonsuAnalytics");
        QuietSharedListeners();
        // A profile answer that holds only userId 7 sets the player's id, so the arena finds user
        // 7's row in the match list.
        Assert.True(NetworkRequestHandler.CheckResponseThenLoadGameState(JSONObject.Parse(Json("{'userId':7}"))));
        // Cleared so a later check of SceneToLoad shows only what this test's run queued.
        scene.SetValue(controller, null);
        GameController.CurrentGameMode = GameController.GameMode.Compete;

        bool? matched = null;
        // The match answer must be served before this call; the callback runs only once Frame
        // delivers it.
        state.ArenaOffice.RequestMatchOpponent(ok => matched = ok);
        Frame();
        Assert.True(matched);
        return state.ArenaOffice;
    }

    /// <summary>The arena's ready screen, asleep as the menu holds it until it opens.</summary>
    private UI_CheckpointsReady ReadyScreen()
    {
        // The object is made inactive before the component is added, so Unity does not call the
        // component's Awake until it is shown.
        GameObject screen = InScene<Transform>().gameObject;
        screen.SetActive(false);
        UI_CheckpointsReady ready = screen.AddComponent<UI_CheckpointsReady>();
        // A bare object stands in for the card selection panel the ready screen expects.
        ready.selectCardObj = InScene<Transform>().gameObject;
        return ready;
    }

    /// <summary>A scene object with the component, destroyed when the test ends.</summary>
    private T InScene<T>() where T : Component
    {
        // Named after the component's type, which makes leftovers easy to spot in the scene.
        GameObject go = new GameObject(typeof(T).Name);
        undo.Add(() => UnityEngine.Object.DestroyImmediate(go));
        // Every GameObject already has a Transform and AddComponent cannot add a second, so the
        // existing one is returned.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>Scene objects of the game's type (by name, as some are internal) made during the test go with it.</summary>
    private void RemoveMadeDuringTest(string typeName)
    {
        // Looked up by name in the game's assembly, so internal types can be named without a
        // compile-time reference.
        Type type = typeof(GameState).Assembly.GetType(typeName);
        // FindObjectsOfTypeAll also finds inactive objects, so the snapshot covers every object of
        // that type that exists now.
        var before = new HashSet<UnityEngine.Object>(Resources.FindObjectsOfTypeAll(type));
        undo.Add(() =>
        {
            // Only objects absent from the snapshot are destroyed, leaving whatever existed before
            // the test. Each result is cast to Component to reach its GameObject.
            foreach (Component made in Resources.FindObjectsOfTypeAll(type).Where(o => !before.Contains(o)))
            {
                UnityEngine.Object.DestroyImmediate(made.gameObject);
            }
        });
    }

    /// <summary>The menu's prompt box, as the menu scene holds it (its parts made first, so they go last).</summary>
    private UI_promptBox PromptBox()
    {
        // Building or opening the prompt may create UI_SpritesManager objects, and those are
        // removed with the test.
        RemoveMadeDuringTest("UI_SpritesManager");
        // Each label is a Text with a Translatable on the same object, which TextOf depends on.
        Func<Translatable> label = () => InScene<Text>().gameObject.AddComponent<Translatable>();
        Func<Button> button = () => InScene<RectTransform>().gameObject.AddComponent<Button>();
        Translatable[] labels = { label(), label(), label() };
        Button[] buttons = { button(), button() };
        Image icon = InScene<Image>();
        Text amount = InScene<Text>();
        // The UIManage in the scene points to this box, so code that opens prompts through
        // UIManage opens this one.
        UIManage ui = InScene<UIManage>();
        UI_promptBox box = InScene<UI_promptBox>();
        ui.promptBoxScript = box;
        // The box's own object serves as the panel it shows and hides.
        box.promptBox = box.gameObject;
        (box.tittle, box.context, box.btnStr) = (labels[0], labels[1], labels[2]);
        (box.btn, box.btn_backup, box.resourceIcon, box.resourceAmount) = (buttons[0], buttons[1], icon, amount);
        return box;
    }

    private static string TextOf(Translatable label)
    {
        // Reads the Text beside the Translatable, since the text is written there.
        return label.GetComponent<Text>().text;
    }
}
