/*
 * Exercises the game's sound managers, analytics calls, social provider registry, picture cache
 * and WeChat login through xUnit tests that drive a stepped EngineLoop and a game server answering
 * from per-test response folders. Each test resets EngineLoop first, and RuntimeManager too for
 * sound, so earlier tests leave no frames or event instances behind. The tests then build what
 * they need through the helpers at the end. Values changed on the shared GameController.Instance,
 * such as UserID, MusicEnable, SFXEnable and WeChatId, are changed inside try blocks and restored
 * in finally blocks so later tests see them as before. A request whose path has no prepared answer
 * fails like a lost connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using Monsu.Analytics;
using Monsu.Analytics.Event;
using ServerStandIn;
using UnityEngine;
using Xunit;
using Network = SocialUserInformation.SocialNetworkIdentifier;

/// <summary>
/// Background music per game state and the mutes of the sound managers, analytics events,
/// the social networks registered by GameController's start-up, the picture cache and the WeChat
/// bind. Social tests build their own GameController (after the shared one exists), so the shared
/// one keeps its providers; what they set on the shared one is restored.
/// </summary>
public class SoundSocialTests
{
    /// <summary>
    /// Table handed to each sound manager made by AddSoundManager; tests tell which music played by
    /// these paths, so a boss track must report event:/boss. Only these three states are mapped.
    /// </summary>
    private static readonly BGMPathDefinition[] Music =
    {
        Bgm(BGMType.Mainmenu, "event:/menu"),
        Bgm(BGMType.IngameRunning, "event:/run"),
        Bgm(BGMType.IngameBoss, "event:/boss"),
    };

    // ---- sound ----

    [Fact]
    public void BossBattleSwapsTheRunningMusicForBossMusic()
    {
        // Both resets run first, so RuntimeManager.Instances.Last() below refers to an instance
        // made in this test.
        EngineLoop.Reset();
        RuntimeManager.Reset();
        AddSoundManager<GameSoundManager>();
        // After SetBoss is called on this controller, the same IngameRunning request below must
        // yield boss music instead of running music.
        IngameController ingame = new GameObject("ingame").AddComponent<IngameController>();

        SoundManager<GameSoundManager>.instance.PlayBGM(BGMType.IngameRunning);
        // The newest instance is the one just created for this request.
        EventInstance running = RuntimeManager.Instances.Last();
        Assert.Equal("event:/run", running.Path);
        Assert.True(Playing(running));

        GameObject bossPrefab = new GameObject("boss");
        // Kept inactive, as a prefab asset would be, so its BossEntity does not wake as a live
        // scene object.
        bossPrefab.SetActive(false);
        bossPrefab.AddComponent<BossEntity>();
        // SetBoss is given a spawn node and a boss booster controller before it runs.
        ingame.BossSpawnNode = new GameObject("bossNode").transform;
        ingame.bossBoosters = new GameObject("bossBoosters").AddComponent<BoosterController>();
        GameInitializer.BossPrefab = bossPrefab;
        // BossPrefab is reached through the type, so it is static; clearing it in finally keeps
        // other tests from seeing this prefab even if SetBoss throws.
        try
        {
            ingame.SetBoss();
        }
        finally
        {
            GameInitializer.BossPrefab = null;
        }

        SoundManager<GameSoundManager>.instance.PlayBGM(BGMType.IngameRunning);
        EventInstance boss = RuntimeManager.Instances.Last();
        Assert.Equal("event:/boss", boss.Path);
        Assert.True(Playing(boss));
        // When boss music takes over, the running instance must be released, not left alive beside
        // it.
        Assert.False(running.isValid());

        // Asking again for the same state must reuse the playing boss instance: no new instance
        // appears and it was started only once.
        SoundManager<GameSoundManager>.instance.PlayBGM(BGMType.IngameRunning);
        Assert.Same(boss, RuntimeManager.Instances.Last());
        Assert.Equal(1, boss.StartCount);
    }

    [Fact]
    public void PitchingTheMusicUpDuringASlideDownKeepsItPlaying()
    {
        EngineLoop.Reset();
        RuntimeManager.Reset();
        GameSoundManager sound = AddSoundManager<GameSoundManager>();
        // With a 0.5 s change, Run(0.2f) below stops partway through the pitch-down, so PitchBGMUp
        // interrupts it.
        sound.pitchChangeTime = 0.5f;
        new GameObject("ingame").AddComponent<IngameController>();
        sound.PlayBGM(BGMType.IngameRunning);
        EventInstance music = RuntimeManager.Instances.Last();

        sound.PitchBGMDown();
        EngineLoop.Run(0.2f);
        sound.PitchBGMUp(BGMType.IngameRunning);
        // One second covers the whole 0.5 s change, so any transition has finished before the
        // paused flag is read.
        EngineLoop.Run(1f);

        bool paused;
        music.getPaused(out paused);
        // Pitching up must leave the music unpaused even though the pitch-down was cut short.
        Assert.False(paused);
    }

    /// <summary>
    /// Runs with SFX enabled and disabled; after the last unmute the SFX fader must be 1 or 0 to
    /// match the setting.
    /// </summary>
    [Theory]
    [InlineData(true, 1f)]
    [InlineData(false, 0f)]
    public void InGameAudioReturnsOnlyAtTheLastNestedUnmuteWithTheSfxFaderFollowingTheSettings(bool sfxEnabled, float faderAfterUnmute)
    {
        EngineLoop.Reset();
        RuntimeManager.Reset();
        GameController settings = GameController.Instance;
        GameSoundManager sound = AddSoundManager<GameSoundManager>();
        new GameObject("ingame").AddComponent<IngameController>();
        sound.PlayBGM(BGMType.IngameRunning);
        EventInstance music = RuntimeManager.Instances.Last();
        VCA sfx;
        // The in-game SFX bus is reached by its VCA path so its fader can be read before and after
        // the mutes.
        RuntimeManager.StudioSystem.getVCA("vca:/inGameSFX", out sfx);
        // Set after the manager exists; the finally block puts true back.
        settings.SFXEnable = sfxEnabled;
        try
        {
            // Two mutes then one unmute: one mute is still outstanding, so the manager stays
            // paused with music volume and SFX fader at 0.
            sound.SetMute(true);
            sound.SetMute(true);
            sound.SetMute(false);
            Assert.True(sound.isPaused);
            Assert.Equal(0f, Volume(music));
            Assert.Equal(0f, Fader(sfx));

            // The second unmute balances both mutes; only now does volume return to 1 and the
            // fader to the setting's value.
            sound.SetMute(false);
            Assert.False(sound.isPaused);
            Assert.Equal(1f, Volume(music));
            Assert.Equal(faderAfterUnmute, Fader(sfx));
        }
        finally
        {
            settings.SFXEnable = true;
        }
    }

    /// <summary>Music disabled: the menu music runs silent through mutes and unmutes; clicks still sound.</summary>
    [Theory]
    [InlineData(false, 0f)]
    [InlineData(true, 1f)]
    public void MenuMusicIsHeardOnlyWhileEnabledInTheSettings(bool musicEnabled, float volume)
    {
        EngineLoop.Reset();
        RuntimeManager.Reset();
        GameController settings = GameController.Instance;
        // Set before the manager is added, because the menu manager's music already exists right
        // after it wakes, as the Last() instance shows.
        settings.MusicEnable = musicEnabled;
        try
        {
            MenuSoundManager menu = AddSoundManager<MenuSoundManager>();
            EventInstance music = RuntimeManager.Instances.Last();
            Assert.Equal("event:/menu", music.Path);
            Assert.True(Playing(music));
            Assert.Equal(volume, Volume(music));
            // One-shots are recorded apart from event instances; the click must sound even with
            // music disabled.
            SoundManager<MenuSoundManager>.instance.PlaySoundOnce("event:/click");
            Assert.Equal(new[] { "event:/click" }, RuntimeManager.OneShots);

            // Same nesting as in game: volume stays 0 while any mute is outstanding and returns to
            // the settings volume, 0 or 1, only at the last unmute.
            menu.SetMute(true);
            menu.SetMute(true);
            menu.SetMute(false);
            Assert.Equal(0f, Volume(music));
            menu.SetMute(false);
            Assert.Equal(volume, Volume(music));
        }
        finally
        {
            settings.MusicEnable = true;
        }
    }

    [Fact]
    public void MenuSoundsComeBackAfterAMuteUnmutePairWhileMusicIsDisabled()
    {
        EngineLoop.Reset();
        RuntimeManager.Reset();
        // Music is off so that a muted state cannot be hidden by a silent music track; the check
        // is on the one-shot alone.
        GameController.Instance.MusicEnable = false;
        try
        {
            MenuSoundManager menu = AddSoundManager<MenuSoundManager>();
            menu.SetMute(true);
            menu.SetMute(false);

            // After a balanced mute and unmute, one-shots must play again.
            menu.PlaySoundOnce("event:/click");
            Assert.Equal(new[] { "event:/click" }, RuntimeManager.OneShots);
        }
        finally
        {
            GameController.Instance.MusicEnable = true;
        }
    }

    // ---- analytics ----

    [Fact]
    public void CurrencyReportFromGameStateReachesAnalyticsWithThePlayerIdOfTheProfile()
    {
        EngineLoop.Reset();
        // Saved because the parsed state carries userId 4242, which the event must report; the
        // finally block restores the previous id.
        int savedId = GameController.Instance.UserID;
        try
        {
            // The response must be accepted; the state it loads is then read from
            // Singleton<GameState>.
            Assert.True(NetworkRequestHandler.CheckResponseThenLoadGameState(Monsu.JSON.JSONObject.Parse("{\"userId\":4242}")));
            GameState state = Singleton<GameState>.Instance;
            state.SendMiscDataAnalyticDatas();

            // The newest event is checked rather than requiring a single one, so events logged
            // earlier do not matter.
            AnalyticsEvent sent = AnalyticsController.Current.Events.Last();
            Assert.Equal("currency_modified", sent.Category);
            // The numeric userId from the JSON is reported as the string "4242".
            Assert.Equal("4242", sent.Get("userId"));
            // Balances are compared with the wallet's own values, whatever the loaded state holds.
            Assert.Equal(state.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS), sent.Get("coins"));
            Assert.Equal(state.Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS), sent.Get("gems"));
        }
        finally
        {
            GameController.Instance.UserID = savedId;
        }
    }

    /// <summary>
    /// Each row: method name on MonsuAnalytics, its arguments in order, expected category, whether
    /// userId is attached, then one key and its expected value. Free and paid pairs show the isFree
    /// flag following the purchase or consumable type; the three IAP rows carry no userId.
    /// </summary>
    public static IEnumerable<object[]> AnalyticsCalls()
    {
        yield return new object[] { "CommonEvent", new object[] { "open", false }, "common", true, "eventId", "open" };
        yield return new object[] { "CardDeal", new object[] { PurchaseType.freeCardDeal, new[] { "cat" } }, "lottery_card", true, "isFree", true };
        yield return new object[] { "CardDeal", new object[] { PurchaseType.cardBundle, new[] { "cat" } }, "lottery_card", true, "isFree", false };
        yield return new object[] { "TaskEvent", new object[] { "Claim", "Achievement", "a1", false }, "task", true, "taskId", "a1" };
        yield return new object[] { "Consumable", new object[] { ConsumableType.dashBoostConsumableFree, "use" }, "consumable", true, "isFree", true };
        yield return new object[] { "Consumable", new object[] { ConsumableType.dashBoostConsumable, "use" }, "consumable", true, "isFree", false };
        yield return new object[] { "ClaimGift", new object[] { true, new List<ResourceContent>() }, "claim_gift", true, "withAd", true };
        yield return new object[] { "CardEvent", new object[] { "cat", false, "equip" }, "card", true, "cardId", "cat" };
        // With arguments 1, 2, 3, 4, coins must be reported as 2, the second argument.
        yield return new object[] { "CurrencyModified", new object[] { 1, 2, 3, 4 }, "currency_modified", true, "coins", 2 };
        // The currency enum is reported by its name, here "GEMS".
        yield return new object[] { "NonIAPPurchaseMade", new object[] { Wallet.Currency.GEMS, 10, "BuyCoins", 5 }, "ingame_purchase", true, "currency", "GEMS" };
        // The purchase type is reported as its name "gemSmall"; a Money value carries the price
        // and currency code.
        yield return new object[] { "IAPurchaseMade", new object[] { PurchaseType.gemSmall, new Money(1.99m, "USD"), "shop", 0 }, "purchase", false, "itemType", "gemSmall" };
        yield return new object[] { "IAPOrderMake", new object[] { PurchaseType.gemSmall, 1.99m, "o1" }, "order_request", false, "orderId", "o1" };
        yield return new object[] { "IAPOrderDone", new object[] { "o1" }, "order_done", false, "orderId", "o1" };
    }

    /// <summary>
    /// MonsuAnalytics is internal to the game; its calls are reached as its callers reach it,
    /// through SceneSingleton&lt;MonsuAnalytics&gt;.Instance, by reflection.
    /// </summary>
    [Theory]
    [MemberData(nameof(AnalyticsCalls))]
    public void EachAnalyticsCallLogsItsEventWithThePlayerId(string call, object[] args, string category, bool tagged, string key, object value)
    {
        EngineLoop.Reset();
        int savedId = GameController.Instance.UserID;
        // Set directly so every call in the theory sees 4242 without loading a profile.
        GameController.Instance.UserID = 4242;
        try
        {
            object analytics = Analytics();
            // Events are read from the controller this analytics instance exposes, found through
            // its analyticsController property.
            AnalyticsController controller = (AnalyticsController)analytics.GetType().GetProperty("analyticsController").GetValue(analytics);
            // GetMethod by name alone needs the name to be unique; the argument count and types
            // must match the method's parameters or Invoke throws.
            analytics.GetType().GetMethod(call).Invoke(analytics, args);

            // Assert.Single: after the call the controller must hold exactly one event.
            AnalyticsEvent sent = Assert.Single(controller.Events);
            Assert.Equal(category, sent.Category);
            // Untagged events have no userId entry, so Get must return null rather than the id.
            Assert.Equal(tagged ? "4242" : null, sent.Get("userId"));
            Assert.Equal(value, sent.Get(key));
        }
        finally
        {
            GameController.Instance.UserID = savedId;
        }
    }

    // ---- social networks ----

    [Fact]
    public void StartUpRegistersOneProviderPerNetworkAndTheNotificationHandler()
    {
        EngineLoop.Reset();
        Assert.NotNull(GameController.Instance);
        // Created only after the shared instance exists, so this start-up does not take its place.
        GameController started = new GameController();
        SocialController social = started.SocialController;

        // WeChat is served by the scene's WeChatHandler singleton itself, not by a separate
        // object.
        Assert.Same(SceneSingleton<WeChatHandler>.Instance, social.GetProvider(Network.WECHAT));
        SignInNetworkStandIn googlePlay = social.GetProvider<SignInNetworkStandIn>(Network.GOOGLEPLAY);
        Assert.NotNull(googlePlay);
        Assert.NotNull(social.GetProvider<SignInNetworkStandIn>(Network.GAMECENTER));
        // Facebook has no provider after start-up.
        Assert.Null(social.GetProvider(Network.FACEBOOK));
        // Leaderboards and achievements list Google Play then Game Center, in that order; WeChat
        // is in neither list.
        Assert.Equal(new[] { Network.GOOGLEPLAY, Network.GAMECENTER }, social.GetLeaderboardProviders().Select(p => p.GetSocialNetworkIdentifier()));
        Assert.Equal(new[] { Network.GOOGLEPLAY, Network.GAMECENTER }, social.GetAchievementProviders().Select(p => p.GetSocialNetworkIdentifier()));
        Assert.Same(SceneSingleton<NotificationHandler_Dummy>.Instance, started.NotificationHandler);

        // A second provider for a network already registered is not taken; the first one stays.
        social.AddProvider(new SignInNetworkStandIn(Network.GOOGLEPLAY));
        Assert.Same(googlePlay, social.GetProvider(Network.GOOGLEPLAY));
    }

    [Fact]
    public void LoginIsPassedToTheNetworkAndFriendsAreLookedUpOnTheirOwnNetwork()
    {
        SocialController social = StartUpSocial();
        SignInNetworkStandIn googlePlay = social.GetProvider<SignInNetworkStandIn>(Network.GOOGLEPLAY);

        // A login request is forwarded to the provider once; the provider is not logged in until
        // it signs in.
        social.LogInToProvider(Network.GOOGLEPLAY);
        Assert.Equal(1, googlePlay.LoginRequests);
        Assert.False(social.IsSocialProviderLoggedIn(Network.GOOGLEPLAY));

        googlePlay.SignIn("gp-me", "Me", new Dictionary<string, string> { { "gp-ann", "Ann" }, { "gp-bob", "Bob" } });
        Assert.True(social.IsSocialProviderLoggedIn(Network.GOOGLEPLAY));
        // Signing in with friends fetches them all at once; the count is 2, the friends only,
        // without the signed-in user.
        Assert.True(social.HaveAllFriendsBeenFetched());
        Assert.Equal(2, social.GetEntryCount());
        Assert.Equal("Bob", social.GetFriend(User(Network.GOOGLEPLAY, "gp-bob")).Name);
        // Friends are keyed by network plus id: the same id under another network finds nothing.
        Assert.Null(social.GetFriend(User(Network.GAMECENTER, "gp-bob")));
        Assert.Null(social.GetFriend(User(Network.FACEBOOK, "gp-bob")));
    }

    [Fact]
    public void GameIdsOfFriendsAreMappedFromTheServerAnswerAndAskedOnlyOnce()
    {
        SocialController social = StartUpSocial();
        SignInNetworkStandIn googlePlay = social.GetProvider<SignInNetworkStandIn>(Network.GOOGLEPLAY);
        googlePlay.SignIn("gp-me", "Me", new Dictionary<string, string> { { "gp-ann", "Ann" }, { "gp-bob", "Bob" }, { "gp-cid", "Cid" } });
        // The server maps only Ann and Bob to game ids, so Cid stays unmapped.
        GameServer.ResponseFolder = TestSetup.ServerFolder(("social/translateids",
            "{\"users\":[{\"userId\":\"101\",\"network\":\"GOOGLEPLAY\",\"id\":\"gp-ann\"},{\"userId\":\"102\",\"network\":\"GOOGLEPLAY\",\"id\":\"gp-bob\"}]}"));
        // Cleared so the second request below is the last one received.
        GameServer.ClearReceivedRequests();
        try
        {
            bool done = false;
            social.PopulateWeldarixIds(() => done = true);
            // One step is enough for the server answer to be handled and the callback to fire.
            EngineLoop.Step();

            Assert.True(done);
            Assert.Equal("Ann", social.GetFriendByWeldarixId("101").Name);
            Assert.Equal("102", social.GetWeldarixIDByUserInformation(User(Network.GOOGLEPLAY, "gp-bob")));
            Assert.Null(social.GetWeldarixIDByUserInformation(User(Network.GOOGLEPLAY, "gp-cid")));
            // The signed-in user maps to the shared controller's own UserID, not to anything in
            // the server answer.
            Assert.Equal(GameController.Instance.UserID.ToString(), social.GetWeldarixIDByUserInformation(User(Network.GOOGLEPLAY, "gp-me")));
            // Cid, with no game id, is absent from the unique friends.
            Assert.Equal(new[] { "gp-ann", "gp-bob" }, social.GetAllUniqueFriends().Select(u => u.UserID));

            // A second populate asks only for ids still unmapped: Cid is sent, Ann is not. The
            // body is read at once, with no step, so the request is recorded when it is sent.
            social.PopulateWeldarixIds(() => { });
            string secondAsk = GameServer.ReceivedRequests.Last().Body;
            Assert.Contains("gp-cid", secondAsk);
            Assert.DoesNotContain("gp-ann", secondAsk);
        }
        finally
        {
            GameServer.ResponseFolder = null;
        }
    }

    [Fact]
    public void LostConnectionStillCallsBackWithNoGameIdsMapped()
    {
        // No response folder is set here, so the translate request gets no answer.
        SocialController social = StartUpSocial();
        social.GetProvider<SignInNetworkStandIn>(Network.GOOGLEPLAY).SignIn("gp-me", "Me", new Dictionary<string, string> { { "gp-ann", "Ann" } });

        bool done = false;
        social.PopulateWeldarixIds(() => done = true);
        EngineLoop.Step();

        // Even when the request fails the callback runs, and no game ids are stored.
        Assert.True(done);
        Assert.Empty(social.GetAllFriendsWeldarixIds());
        Assert.Null(social.GetWeldarixIDByUserInformation(User(Network.GOOGLEPLAY, "gp-ann")));
    }

    /// <summary>GetMe: a WeChat user is "me" while the platforms are signed out; Google Play still wins.</summary>
    [Fact]
    public void GetMeFindsTheWeChatUserWhenNoPlatformIsSignedIn()
    {
        SocialController social = StartUpSocial();
        WeChatHandler weChat = (WeChatHandler)social.GetProvider(Network.WECHAT);
        // The openid answer completes the WeChat login that the callback below starts.
        GameServer.ResponseFolder = TestSetup.ServerFolder(("wechat/openid", "{\"openid\":\"wx-open-1\"}"));
        try
        {
            // errorCode 300 with an auth code is the success case; the theory below treats 301 as
            // a failed login.
            weChat.JavaCallback("{\"errorCode\":300,\"WXAuthCode\":\"auth-1\"}");
            // Two steps, one per server request: the openid exchange, then the bind.
            EngineLoop.Step();
            EngineLoop.Step();

            Assert.Equal(User(Network.WECHAT, "wx-open-1"), social.GetMe().UserInformation);
            // The reverse lookup of the player's own id also returns the WeChat user.
            Assert.Equal(User(Network.WECHAT, "wx-open-1"), social.GetSocialUserInformationByWeldarixId(GameController.Instance.UserID.ToString()));

            // A null friends table is accepted; once Google Play signs in, GetMe prefers it over
            // WeChat.
            social.GetProvider<SignInNetworkStandIn>(Network.GOOGLEPLAY).SignIn("gp-me", "Me", null);
            Assert.Equal(User(Network.GOOGLEPLAY, "gp-me"), social.GetMe().UserInformation);
        }
        finally
        {
            GameServer.ResponseFolder = null;
        }
    }

    // ---- picture cache ----

    [Fact]
    public void PictureCacheDestroysReplacedAndRemovedPictures()
    {
        EngineLoop.Reset();
        SocialPictureCache cache = new SocialPictureCache();
        SocialUserInformation ann = User(Network.GOOGLEPLAY, "gp-ann");
        Texture2D first = new Texture2D(2, 2);
        Texture2D second = new Texture2D(2, 2);

        cache.LoadPictureToCache(ann, first);
        // An equal but separate SocialUserInformation replaces the entry, so entries are matched
        // by network and id, not by reference.
        cache.LoadPictureToCache(User(Network.GOOGLEPLAY, "gp-ann"), second);
        // The step comes before the checks; by then the replaced texture is destroyed, which
        // Unity's == null reports as null.
        EngineLoop.Step();
        Assert.True(first == null);
        Assert.Same(second, cache.GetPicFromCacheByID(ann));

        // Removing an entry also destroys its texture, not just the cache reference.
        cache.RemoveEntryFromCache(ann);
        EngineLoop.Step();
        Assert.True(second == null);
        Assert.Null(cache.GetPicFromCacheByID(ann));
    }

    /// <summary>
    /// With 199 pictures cleanup keeps everything; with 200 it clears the whole cache, the oldest
    /// picture included.
    /// </summary>
    [Theory]
    [InlineData(199, false)]
    [InlineData(200, true)]
    public void PictureCacheCleanupClearsEverythingFrom200Pictures(int count, bool cleared)
    {
        EngineLoop.Reset();
        SocialPictureCache cache = new SocialPictureCache();
        for (int i = 0; i < count; i++)
        {
            // Each user has a distinct WeChat id, u0 to u(count-1).
            cache.LoadPictureToCache(User(Network.WECHAT, "u" + i), new Texture2D(1, 1));
        }
        // Read before cleanup so its destruction can be checked afterwards with Unity's null
        // comparison.
        Texture2D oldest = cache.GetPicFromCacheByID(User(Network.WECHAT, "u0"));

        cache.CleanupCache();
        EngineLoop.Step();

        Assert.Equal(cleared, oldest == null);
        Assert.Equal(cleared, cache.GetPicFromCacheByID(User(Network.WECHAT, "u0")) == null);
    }

    // ---- WeChat ----

    [Fact]
    public void TryToBindDoesNothingWhileWeChatIsUnsupported()
    {
        SocialController social = StartUpSocial();
        WeChatHandler weChat = (WeChatHandler)social.GetProvider(Network.WECHAT);
        GameServer.ResponseFolder = TestSetup.ServerFolder(("wechat/openid", "{\"openid\":\"wx-open-1\"}"), ("social/bind", "{}"));
        GameServer.ClearReceivedRequests();
        // Sampled before the call so only Java calls made by TryToBind would count.
        int javaCalls = JavaCalls();
        try
        {
            // Starts as null so a callback with either result would show up.
            bool? bound = null;
            weChat.TryToBind(ok => bound = ok);
            EngineLoop.Step();

            // Nothing happens at all: no callback, no Java call, no server request and no login.
            Assert.Null(bound);
            Assert.Equal(javaCalls, JavaCalls());
            Assert.Empty(GameServer.ReceivedRequests);
            Assert.False(weChat.IsLoggedIn());
        }
        finally
        {
            GameServer.ResponseFolder = null;
        }
    }

    [Fact]
    public void JavaCallbackExchangesTheAuthCodeThroughTheServerAndBindsTheAccount()
    {
        SocialController social = StartUpSocial();
        WeChatHandler weChat = (WeChatHandler)social.GetProvider(Network.WECHAT);
        GameServer.ResponseFolder = TestSetup.ServerFolder(("wechat/openid", "{\"openid\":\"wx-open-1\"}"), ("social/bind", "{}"));
        GameServer.ClearReceivedRequests();
        // Cleared so the bind's effect on WeChatId is visible; the saved value is restored in
        // finally.
        string savedWeChatId = GameController.Instance.WeChatId;
        GameController.Instance.SetWeChatId(null);
        try
        {
            weChat.JavaCallback("{\"errorCode\":300,\"WXAuthCode\":\"auth-1\"}");
            EngineLoop.Step();
            EngineLoop.Step();

            // Order matters: the auth code is exchanged for an openid first, then that openid is
            // bound under WECHAT.
            Assert.Equal(new[] { "wechat/openid", "social/bind" }, GameServer.ReceivedRequests.Select(r => r.Path));
            Assert.Contains("auth-1", GameServer.ReceivedRequests[0].Body);
            Assert.Contains("wx-open-1", GameServer.ReceivedRequests[1].Body);
            Assert.Contains("WECHAT", GameServer.ReceivedRequests[1].Body);
            Assert.Equal("wx-open-1", GameController.Instance.WeChatId);
            Assert.True(weChat.IsLoggedIn());
        }
        finally
        {
            GameServer.ResponseFolder = null;
            GameController.Instance.SetWeChatId(savedWeChatId);
        }
    }

    /// <summary>Failed login (301), no code, a failed code exchange or a failed bind: nothing is bound.</summary>
    [Theory]
    [InlineData("{\"errorCode\":301}", true, 0, false)]
    [InlineData("{\"errorCode\":300,\"WXAuthCode\":\"\"}", true, 0, false)]
    [InlineData("{\"errorCode\":300,\"WXAuthCode\":\"auth-1\"}", false, 1, false)]
    [InlineData("{\"errorCode\":300,\"WXAuthCode\":\"auth-1\"}", true, 2, true)]
    public void JavaCallbackBindsNothingWhenLoginCodeExchangeOrBindFails(string callback, bool openidAnswered, int requests, bool loggedIn)
    {
        SocialController social = StartUpSocial();
        WeChatHandler weChat = (WeChatHandler)social.GetProvider(Network.WECHAT);
        // The bind itself has no answer: it fails as a lost connection.
        GameServer.ResponseFolder = openidAnswered ? TestSetup.ServerFolder(("wechat/openid", "{\"openid\":\"wx-open-1\"}")) : null;
        GameServer.ClearReceivedRequests();
        string savedWeChatId = GameController.Instance.WeChatId;
        GameController.Instance.SetWeChatId(null);
        try
        {
            weChat.JavaCallback(callback);
            EngineLoop.Step();
            EngineLoop.Step();

            // In each row WeChatId stays null, since no bind succeeds.
            Assert.Equal(requests, GameServer.ReceivedRequests.Count);
            Assert.Equal(loggedIn, weChat.IsLoggedIn());
            Assert.Null(GameController.Instance.WeChatId);
        }
        finally
        {
            GameServer.ResponseFolder = null;
            GameController.Instance.SetWeChatId(savedWeChatId);
        }
    }

    // ---- helpers ----

    private static BGMPathDefinition Bgm(BGMType type, string path)
    {
        // Builds one row of the music table, mapping a game state to an event path.
        BGMPathDefinition definition = new BGMPathDefinition();
        definition.ambientAudioType = type;
        definition.path = path;
        return definition;
    }

    /// <summary>The manager as a scene holds it: its music table set before it wakes.</summary>
    private static T AddSoundManager<T>() where T : SoundManager<T>
    {
        GameObject holder = new GameObject(typeof(T).Name);
        // Inactive first: AddComponent on an active object would wake the manager at once, before
        // bgmPathDefinitions is set.
        holder.SetActive(false);
        T manager = holder.AddComponent<T>();
        manager.bgmPathDefinitions = Music;
        holder.SetActive(true);
        return manager;
    }

    private static bool Playing(EventInstance instance)
    {
        PLAYBACK_STATE state;
        instance.getPlaybackState(out state);
        // Only PLAYING counts; states such as starting or stopped return false.
        return state == PLAYBACK_STATE.PLAYING;
    }

    private static float Volume(EventInstance instance)
    {
        float volume;
        instance.getVolume(out volume);
        return volume;
    }

    private static float Fader(VCA vca)
    {
        float level;
        vca.getFaderLevel(out level);
        return level;
    }

    private static object Analytics()
    {
        // The type is looked up by name in the game's assembly; if the name is not found GetType
        // returns null and MakeGenericType throws.
        Type analytics = typeof(GameController).Assembly.GetType("MonsuAnalytics");
        // Instance is static, so GetValue takes null as its target.
        return typeof(SceneSingleton<>).MakeGenericType(analytics).GetProperty("Instance").GetValue(null);
    }

    /// <summary>
    /// The social registry of a fresh start-up, in an empty scene; the shared GameController is
    /// made first so the fresh one does not take its place.
    /// </summary>
    private static SocialController StartUpSocial()
    {
        EngineLoop.Reset();
        Assert.NotNull(GameController.Instance);
        // The loop is reset first so the new start-up's registry begins in an empty scene.
        return new GameController().SocialController;
    }

    private static SocialUserInformation User(Network network, string id)
    {
        return new SocialUserInformation(network, id);
    }

    /// <summary>Calls made so far to the WeChat SDK's Java class (none while it was never made).</summary>
    private static int JavaCalls()
    {
        // The field is private and static, so it is read by reflection with those binding flags;
        // the cast requires it to hold an AndroidJavaClass or null.
        AndroidJavaClass bridge = (AndroidJavaClass)typeof(WeChatHandler).GetField("wxBridge", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return bridge == null ? 0 : bridge.CallCount;
    }
}
