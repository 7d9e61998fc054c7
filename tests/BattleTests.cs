/*
 * Each test first calls StartScene to build a fresh run scene and keeps its IngameController and
 * hero in ic and player. Some tests then call StartRun, which turns that scene into a level's run
 * with chosen cards and a boss by calling BeginGame, PreInitialize and StartGame in that order.
 * Time passes only through EngineLoop.Step and EngineLoop.Run, and the frame loops count 60 steps
 * as one second, as the rocket and witch tests do. Game events sent through the shared
 * EventController are appended to events by OnEvent, while lambdas on damage, death and despawn
 * listeners count hits. xUnit builds a new instance for each test and disposes it afterwards, so
 * the field initializers capture the statics and profile just before the test and Dispose puts
 * them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies, bosses, carriers and companions, each built in code on a small run scene (the
/// IngameController with its player target, gap filler and a hero that follows the target) and
/// driven by stepping the engine loop.
/// </summary>
public class BattleTests : IDisposable
{
    /// <summary>
    /// Both are set by StartScene.
    /// </summary>
    private IngameController ic;
    private BoostablePlayerCharacter player;
    /// <summary>
    /// Every event the EventController sends during the test, in order, with its data; the event
    /// assertions search this list.
    /// </summary>
    private readonly List<KeyValuePair<GameEvent, object>> events = new List<KeyValuePair<GameEvent, object>>();

    // What the runs change in the shared statics and the profile, put back by Dispose.
    private readonly GameObject savedBoss = GameInitializer.BossPrefab;
    private readonly WorldType savedWorldType = GameInitializer.currentWorldType;
    private readonly GameController.GameMode savedMode = GameController.CurrentGameMode;
    private readonly GameController.MainMenuShotcut savedShotcut = GameController.CurrentShotcut;
    private readonly string savedScene = Singleton<GameController>.Instance.SceneToLoad;
    private readonly float savedRunTime = Singleton<GameController>.Instance.LastRunTime;
    private readonly List<CardManage.Card> savedCards = Singleton<GameState>.Instance.cardManage.GetAllCard();
    /// <summary>
    /// A copy is needed because Dispose clears CurrentCards before it refills it from this list,
    /// and that clear would also empty a shared reference.
    /// </summary>
    private readonly List<string> savedSelected = new List<string>(Singleton<GameState>.Instance.CurrentCards);

    /// <summary>
    /// xUnit calls this after each test, whether it passed or failed; the event handler comes off
    /// first, so a later test's events never reach this instance's list.
    /// </summary>
    public void Dispose()
    {
        Singleton<EventController>.Instance.EventListeners -= OnEvent;
        // Cleared so that a changer made by one test is not reached through the static by the
        // next.
        CharacterChanger.Instance = null;
        EngineLoop.Reset();
        GameState state = Singleton<GameState>.Instance;
        // Called whether or not a session was opened; it closes the one the practice-boss test
        // opens with LocalStart.
        state.ArenaOffice.LocalEnd();
        GameInitializer.BossPrefab = savedBoss;
        GameInitializer.currentWorldType = savedWorldType;
        GameController.CurrentGameMode = savedMode;
        GameController.CurrentShotcut = savedShotcut;
        typeof(GameController).GetProperty("SceneToLoad").SetValue(Singleton<GameController>.Instance, savedScene);
        typeof(GameController).GetProperty("LastRunTime").SetValue(Singleton<GameController>.Instance, savedRunTime);
        // The card set is emptied and then refilled with each saved card's id, level, fragments
        // and slot state, which drops any cards StartRun added.
        state.cardManage.InitCard();
        savedCards.ForEach(c => state.cardManage.AddCard(c.cardId, c.cardLv, c.frags, c.slot_open));
        state.CurrentCards.Clear();
        state.CurrentCards.AddRange(savedSelected);
    }

    // ---- contact combat ----

    [Fact]
    public void EnemyStandingOnTheGroundTradesDamageBothWaysWithTheHeroRunningIntoIt()
    {
        StartScene();
        player.health = 3;
        player.damage = 1;
        int playerDamage = 0;
        player.OnDamageListeners += (e, dmg, from, type) => playerDamage += dmg;
        int died = 0;
        ic.ActiveBattleEntityDiedListeners += (e, reason, from) => died++;
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(-40, 0, 0));
        enemy.damage = 1;
        enemy.Respawn();

        // The hero follows the target at 10 per second from x 0, so after 3.8 s it is near -38 and
        // has not reached the enemy at -40; 0.4 s more takes it to about -42, past the enemy.
        EngineLoop.Run(3.8f);
        Assert.Equal(0f, enemy.transform.position.y, 2);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, enemy.VitalityStatus);
        EngineLoop.Run(0.4f);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, enemy.VitalityStatus);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, player.VitalityStatus);
        // The hero takes the enemy's 1 damage exactly once, which leaves him alive at 2 of 3
        // health, and the died listener fires exactly once.
        Assert.Equal(1, playerDamage);
        Assert.Equal(1, died);
    }

    /// <summary>
    /// A normal kill adds the enemy's 10 score and sends StompableKilled, while a death from
    /// leaving the screen does neither; the enemy sits at x 50, behind a hero running toward -x, so
    /// no contact interferes.
    /// </summary>
    [Theory]
    [InlineData(BattleEntity.DamageSourceType.Normal, 10, true)]
    [InlineData(BattleEntity.DamageSourceType.OutOfScreen, 0, false)]
    public void EnemyDeathScoresAndDispatchesEventsUnlessItLeftTheScreen(BattleEntity.DamageSourceType reason, int score, bool dispatched)
    {
        StartScene();
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(50, 0, 0));
        enemy.scoreFromDestroying = 10;
        enemy.scoreType = IngameCollectables.Enemy;
        enemy.eventsToDispatchOnDeath = new[] { GameEvent.StompableKilled };
        enemy.Respawn();

        enemy.StartDyingSequence(reason, player);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, enemy.VitalityStatus);
        Assert.Equal(score, ic.GetCollectedResourceCount(IngameCollectables.Enemy));
        Assert.Equal(dispatched, events.Any(p => p.Key == GameEvent.StompableKilled));
    }

    // ---- rockets and the boss sled ----

    [Fact]
    public void RocketMeetsPlayerAtItsPlacedPointAndDiesWithHim()
    {
        StartScene();
        MakeCamera();
        RocketBattleEntity rocket = MakeRocket<RocketBattleEntity>(new Vector3(-100, 0, 0));
        rocket.activationDistance = 1000f;
        rocket.Respawn();
        // Respawn puts the rocket 100 beyond its placed point along the run, so it has to travel
        // toward +x to be at -100 when the target gets there.
        Assert.Equal(-200f, rocket.transform.position.x, 1);

        float meetX = float.NaN;
        // This runs at most 720 steps (12 s). The target reaches -100 after about 10 s, and the
        // rocket's x on that first frame must be within 1.5 of its placed -100.
        for (int i = 0; i < 60 * 12 && float.IsNaN(meetX); i++)
        {
            EngineLoop.Step();
            if (ic.playerTarget.transform.position.x <= -100f)
            {
                meetX = rocket.transform.position.x;
            }
        }
        Assert.InRange(meetX, -101.5f, -98.5f);

        // The hero's death must take the rocket down with it.
        player.Die(BattleEntity.DamageSourceType.Normal);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, rocket.VitalityStatus);
    }

    [Fact]
    public void RecycledRocketKeepsOnePlayerDeathHandler()
    {
        StartScene();
        RocketBattleEntity rocket = MakeRocket<RocketBattleEntity>(new Vector3(-100, 0, 0));
        rocket.Respawn();
        rocket.ForceDespawn();
        rocket.transform.localPosition = new Vector3(-100, 0, 0);
        rocket.Respawn();

        // This reads the hero's private OnDeathListeners delegate, where a second Respawn that
        // subscribed again would leave two entries; the check counts every handler on it, so the
        // scene itself must add none.
        Delegate handlers = (Delegate)typeof(BattleEntity).GetField("OnDeathListeners", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
        Assert.Single(handlers.GetInvocationList());
    }

    [Fact]
    public void BossSledDropsBombAfterItsDropDistance()
    {
        StartScene();
        MakeCamera();
        BossSledBattleEntity sled = MakeRocket<BossSledBattleEntity>(new Vector3(-100, 5, 0));
        AddChild<SkeletonAnimation>("skel", sled.transform);
        sled.dropAnimation = "drop";
        sled.dropDistance = 20f;
        sled.activationDistance = 1000f;
        ActiveBattleEntity boomPrototype = MakeEnemy("boom", Vector3.zero);
        boomPrototype.damage = 1;
        boomPrototype.gameObject.SetActive(false);
        sled.boomPrototype = boomPrototype;
        player.health = 3;
        int hits = 0;
        player.OnDamageListeners += (e, dmg, from, type) => hits += dmg;
        sled.Respawn();
        // This is where the sled stands right after waking; the bomb must fall at least
        // dropDistance (20) further toward +x than this point.
        float wokeX = sled.transform.position.x;

        EngineLoop.Run(6f);

        // Instantiate names each copy after its prototype with (Clone) appended, so the prefix
        // picks copies only, and the prototype is inactive anyway; SingleOrDefault throws on two
        // active copies, so exactly one bomb may exist.
        ActiveBattleEntity boom = UnityEngine.Object.FindObjectsOfType<ActiveBattleEntity>()
            .SingleOrDefault(a => a.name.StartsWith("boom(") && a.gameObject.activeInHierarchy);
        Assert.NotNull(boom);
        float dropX = boom.transform.position.x;
        Assert.True(dropX >= wokeX + 20f, "bomb dropped at " + dropX);
        Assert.Equal(0f, boom.transform.position.y, 2);
        // The loop steps until the hero is 2 past the bomb along the run; the bomb must then have
        // dealt exactly one point of damage and be dead.
        while (player.transform.position.x > dropX - 2f)
        {
            EngineLoop.Step();
        }
        Assert.Equal(1, hits);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, boom.VitalityStatus);
    }

    [Fact]
    public void BossSledWokenWhileThePlayerIsCarriedDespawnsOnce()
    {
        StartScene();
        BossSledBattleEntity sled = MakeRocket<BossSledBattleEntity>(Vector3.zero);
        int despawns = 0;
        sled.DespawnListeners += o => despawns++;
        // With the hero already carried, waking the sled must despawn it exactly once.
        player.MakeCharacterCarried(true);

        sled.Respawn();

        Assert.Equal(1, despawns);
    }

    // ---- running enemy ----

    [Fact]
    public void RunningEnemyReachesItsPlacedPointWithThePlayer()
    {
        StartScene();
        Camera cam = MakeCamera();
        GameObject go = new GameObject("runner");
        go.transform.parent = new GameObject("part").transform;
        go.transform.position = new Vector3(-100, 1, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        RunningBattleEntity runner = go.AddComponent<RunningBattleEntity>();
        runner.frontDelegateTrigger = AddChild<DelegateTriggerEvents>("front", go.transform);
        runner.underDelegateTrigger = AddChild<DelegateTriggerEvents>("under", go.transform);
        runner.XOffSet = 20f;
        runner.StartRunOffSet = 15f;
        runner.gravity = 50f;
        runner.jumpforce = 10f;
        runner.walkAnimationName = "walk";
        AddChild<SkeletonAnimation>("skel", go.transform);
        runner.Respawn();
        // The -120 is 20 past the placed -100, the value given to XOffSet.
        Assert.Equal(-120f, runner.transform.position.x, 1);

        float meetX = float.NaN;
        for (int i = 0; i < 60 * 14; i++)
        {
            Vector3 camPos = cam.transform.position;
            camPos.x = ic.playerTarget.transform.position.x;
            cam.transform.position = camPos;
            EngineLoop.Step();
            // Only the first frame with the target at or past -100 is recorded, but the loop runs
            // the full 14 s, so the landing can be checked afterwards.
            if (ic.playerTarget.transform.position.x <= -100f && float.IsNaN(meetX))
            {
                meetX = runner.transform.position.x;
            }
        }

        Assert.InRange(meetX, -101.5f, -98.5f);
        Assert.True(runner.GetComponent<my_characterController>().isGrounded, "runner off the ground at y " + runner.transform.position.y);
        // Its 1 by 2 box is centred on its origin, so the box's bottom is at y 0, the height that
        // keeps the first test's enemy standing; a grounded runner therefore sits at y 1.
        Assert.Equal(1f, runner.transform.position.y, 2);
    }

    // ---- the boss ----

    [Fact]
    public void BossFromItsAssetFollowsTheRunAndDashesItselfAtThePlayer()
    {
        StartScene();
        player.health = 10;
        int hits = 0;
        player.OnDamageListeners += (e, dmg, from, type) => hits += dmg;
        BossEntity boss = StartRun("1-1-3");
        EngineLoop.Run(2.5f);
        // A boss x minus target x between -20 and -17 means the boss is about 20 ahead along the
        // run, as the BossSpawnNode at -20 places it.
        Assert.InRange(boss.transform.position.x - ic.playerTarget.transform.position.x, -20f, -17f);

        // This tracks the largest boss-minus-hero x over the next 60 steps (one second). While the
        // boss is ahead the difference is negative, so the largest value is its nearest approach,
        // which must come within 2.5 of the hero and deal exactly one hit.
        float closest = float.MinValue;
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step();
            closest = Math.Max(closest, boss.transform.position.x - player.transform.position.x);
        }
        Assert.InRange(closest, -2.5f, 2.5f);
        Assert.Equal(1, hits);
        EngineLoop.Run(1.5f);
        // After the dash the boss must be back at 17 to 20 ahead.
        Assert.InRange(boss.transform.position.x - ic.playerTarget.transform.position.x, -20f, -17f);
    }

    [Fact]
    public void KillingThePracticeBossEndsTheRunOnce()
    {
        StartScene();
        GameController.CurrentGameMode = GameController.GameMode.Practice;
        // In an arena mode the run's boss comes from this opponent, as StartRun's summary
        // describes.
        Singleton<GameState>.Instance.ArenaOffice.ChooseOpponent(new RankingPlayerInfo { bossId = "anubis", bossLevel = 1 });
        Singleton<GameState>.Instance.ArenaOffice.LocalStart();
        BossEntity boss = StartRun("1-1-1");

        // Damage equal to the boss's full health; 2 s later exactly one BossKilled and one RunDone
        // must have been sent, and MainMenu must be the next scene.
        boss.TakeDamage(boss.health, player, BattleEntity.DamageSourceType.Normal);
        EngineLoop.Run(2f);

        Assert.Single(events, p => p.Key == GameEvent.BossKilled);
        Assert.Single(events, p => p.Key == GameEvent.RunDone);
        Assert.Equal("MainMenu", Singleton<GameController>.Instance.SceneToLoad);
    }

    [Theory]
    [InlineData(GameController.GameMode.Boss, "1-1-3", 300)]
    [InlineData(GameController.GameMode.Boss, "2-1-3", 600)]
    [InlineData(GameController.GameMode.Practice, "1-1-1", 200)]
    public void TheRunsBossStartsWithTheHealthOfItsFight(GameController.GameMode mode, string level, int health)
    {
        StartScene();
        GameController.CurrentGameMode = mode;
        // The arena opponent's anubis is at level 3.
        Singleton<GameState>.Instance.ArenaOffice.ChooseOpponent(new RankingPlayerInfo { bossId = "anubis", bossLevel = 3 });
        BossEntity boss = StartRun(level);

        // Health minus one must leave the boss alive and one more point must not, which pins the
        // health exactly: with 300, the 299 leaves 1 and the next point ends it.
        boss.TakeDamage(health - 1, player, BattleEntity.DamageSourceType.Normal);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, boss.VitalityStatus);
        boss.TakeDamage(1, player, BattleEntity.DamageSourceType.Normal);
        Assert.NotEqual(BattleEntity.EntityVitalityStatus.Alive, boss.VitalityStatus);
    }

    // ---- carriers ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CarrierLiftsCarriesAtCarrySpeedAndDropsThePlayerWithTheSpeedRestored(bool running)
    {
        StartScene();
        var (node, activate, deactivate) = MakeCarrier(running);
        Transform oldParent = player.transform.parent;
        EngineLoop.Step();

        activate();
        // After 1 s the hero hangs from the carrier node, is invincible and reserved, and the
        // target moves at the carrier's carrySpeed of 40 instead of the level's 10.
        EngineLoop.Run(1f);
        Assert.Same(node.transform, player.transform.parent);
        Assert.Equal(OwnSideRunningBattleEntity.CharacterState.Carried, player.CurrentState);
        Assert.True(player.Invincible && player.IsReservedForCarrying);
        Assert.Equal(40f, ic.playerTarget.CurrentActualMoveSpeedInSeconds, 2);

        deactivate();
        // 3 s after Deactivate everything is undone: the old parent and running state return, the
        // temporary modifier is 0 and the speed is back to the 10 of speedPerLevel.
        EngineLoop.Run(3f);
        Assert.Same(oldParent, player.transform.parent);
        Assert.Equal(OwnSideRunningBattleEntity.CharacterState.Running, player.CurrentState);
        Assert.False(player.Invincible || player.IsReservedForCarrying);
        Assert.Equal(0f, ic.playerTarget.GetTemporarySpeedModifier(), 2);
        Assert.Equal(10f, ic.playerTarget.CurrentActualMoveSpeedInSeconds, 2);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CarrierThatGivesUpOnADyingPlayerFreesHisReservationStopsItsSoundAndHidesItself(bool running)
    {
        StartScene();
        var (node, activate, deactivate) = MakeCarrier(running);
        GameObject visuals = node.transform.parent.FindChild("visuals").gameObject;
        // The visuals start hidden and must still be hidden at the end.
        visuals.SetActive(false);
        EngineLoop.Step();
        // The reservation is set by hand before Activate and cleared by hand just after the hero
        // starts dying; the checks then show that the carrier neither takes it again nor keeps the
        // hero under its node.
        player.IsReservedForCarrying = true;
        activate();
        EngineLoop.Step();
        player.StartDyingSequence(BattleEntity.DamageSourceType.Normal, null);
        player.IsReservedForCarrying = false;

        EngineLoop.Run(0.5f);

        Assert.False(player.IsReservedForCarrying);
        Assert.NotSame(node.transform, player.transform.parent);
        FMOD.Studio.PLAYBACK_STATE state;
        // The newest sound instance with the carry path is the one the carrier plays, and it must
        // be stopped.
        FMODUnity.RuntimeManager.Instances.Last(i => i.Path == "event:/carry").getPlaybackState(out state);
        Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, state);
        Assert.False(visuals.activeSelf);
    }

    // ---- gap saver ----

    [Fact]
    public void GapSaverCatchesOneFallPerCooldown()
    {
        StartScene();
        GameObject go = new GameObject("saver");
        go.transform.position = new Vector3(5, 5, 0);
        GapSaver saver = go.AddComponent<GapSaver>();
        saver.sidedWith = BattleEntity.Side.Player;
        saver.saverAnimation = "save";
        saver.flyingAnimation = "fly";
        AddChild<SkeletonAnimation>("skel", go.transform);
        SaverLogic logic = go.AddComponent<SaverLogic>();
        logic.playerPosition = new GameObject("hold").transform;
        logic.playerPosition.parent = go.transform;
        GapSaveAction action = go.AddComponent<GapSaveAction>();
        action.saverLogic = logic;
        action.flightExtendTime = 0.5f;
        action.flyBackTime = 2f;
        action.attributes = new[] { 6f, 0f, 0f };
        player.health = 5;
        EngineLoop.Step();
        saver.StartRunning();

        // The first fall is caught: TakeDamage returns false and hasSaved is set. 4 s is longer
        // than flightExtendTime plus flyBackTime (2.5), and by then the hero has been let go and
        // is no longer reserved.
        Assert.False(player.TakeDamage(1, null, BattleEntity.DamageSourceType.Gap));
        Assert.True(player.hasSaved);
        EngineLoop.Run(4f);
        Assert.NotSame(logic.playerPosition, player.transform.parent);
        Assert.False(player.IsReservedForCarrying);

        // A second fall straight after is not caught and costs 1 health. After 10 s more, 14 s
        // from the first save, a fall is caught again, and the hero, at 4 of 5 health, stays
        // alive.
        Assert.True(player.TakeDamage(1, null, BattleEntity.DamageSourceType.Gap));
        EngineLoop.Run(10f);
        Assert.False(player.TakeDamage(1, null, BattleEntity.DamageSourceType.Gap));
        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, player.VitalityStatus);
    }

    // ---- companions ----

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AttractCompanionPullsOnlyItsKind(bool powerups)
    {
        StartScene();
        GameObject go = new GameObject("magnet");
        go.transform.position = new Vector3(0, 5, 0);
        AttractCollectablesCompanion companion;
        if (powerups)
        {
            companion = go.AddComponent<AttractPowerupsCompanion>();
        }
        else
        {
            AttractResourcesCompanion resources = go.AddComponent<AttractResourcesCompanion>();
            resources.collectableTypeToAttract = IngameCollectables.Diamond;
            companion = resources;
        }
        companion.sidedWith = BattleEntity.Side.Player;
        companion.attractor = go.AddComponent<AttractCollectable>();
        // The powerup is 8 left of the companion's (0, 5) and 2 below it, the diamond 8 left and 8
        // below, and the gem 8 right and 2 below; only the gem's type is changed.
        PowerupCollectable powerup = MakeCollectable<PowerupCollectable>("powerup", new Vector3(-8, 3, 0));
        CollectableResource diamond = MakeCollectable<CollectableResource>("diamond", new Vector3(-8, -3, 0));
        CollectableResource gem = MakeCollectable<CollectableResource>("gem", new Vector3(8, 3, 0));
        gem.ingameCollectables = IngameCollectables.Gem;
        EngineLoop.Step();

        companion.StartRunning();
        EngineLoop.Run(1f);

        // A collected item is deactivated. The powerup companion takes only the powerup, and the
        // resources companion takes only the diamond, which is counted once; the gem stays for
        // both.
        Assert.Equal(!powerups, powerup.gameObject.activeSelf);
        Assert.Equal(powerups, diamond.gameObject.activeSelf);
        Assert.True(gem.gameObject.activeSelf);
        Assert.Equal(powerups ? 0 : 1, ic.GetCollectedResourceCount(IngameCollectables.Diamond));
        // TakeDamage must return false, so the companion takes no damage.
        Assert.False(companion.TakeDamage(5, null, BattleEntity.DamageSourceType.Normal));
    }

    [Fact]
    public void HornetAndCatCardsKillAnEnemyAndFillTheGapsInTheRun()
    {
        StartScene();
        // The filler starts inactive, and the cat card must switch it on.
        ic.gapFillController.gapFiller = new GameObject("filler");
        ic.gapFillController.gapFiller.SetActive(false);
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(-35, 0, 0));
        enemy.Respawn();

        StartRun("1-1-1", "hornet", "cat");
        EngineLoop.Run(5f);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, enemy.VitalityStatus);
        Assert.Contains(events, p => p.Key == GameEvent.CardEffect && Equals(p.Value, GameEventString.HornetAttack));
        Assert.True(ic.gapFillController.gapFiller.activeSelf);
        Assert.Contains(events, p => p.Key == GameEvent.CardEffect && Equals(p.Value, GameEventString.CatFillGap));
    }

    [Fact]
    public void WitchCardTurnsAnEnemyIntoASheepForThreeSeconds()
    {
        StartScene();
        CharacterChanger changer = AddChild<CharacterChanger>("changer", null);
        changer.enemyAnimalList.Add(AddChild<SkeletonAnimation>("sheep", null));
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(-40, 0, 0));
        SkeletonAnimation own = AddChild<SkeletonAnimation>("skel", enemy.transform);
        enemy.Respawn();

        StartRun("1-1-1", "witch");
        int sheepFrames = 0;
        // This counts the frames in 9 s where the enemy shows a skeleton other than its own; 2.9
        // to 3.1 s means 174 to 186 frames, for example 180 frames is 3.0 s.
        for (int i = 0; i < 60 * 9; i++)
        {
            EngineLoop.Step();
            sheepFrames += enemy.AnimationTarget != own ? 1 : 0;
        }

        Assert.InRange(sheepFrames / 60f, 2.9f, 3.1f);
        Assert.Contains(events, p => p.Key == GameEvent.CardEffect && Equals(p.Value, GameEventString.WitchSheep));
    }

    [Fact]
    public void GorillaCardDressesTheCarrierOfADash()
    {
        StartScene();
        var (node, _, _) = MakeCarrier(false);
        ic.carrierController = ic.gameObject.AddComponent<CarrierController>();
        StartRun("1-1-1", "gorilla");

        SceneSingleton<PowerupController>.Instance.SpawnPowerup(Powerup.powerType.dash);

        // Spawning a dash must add a child whose name starts with Gorilla to the carrier's object
        // (node's parent), and Cast<Transform>() lists that object's direct children.
        Assert.Contains(node.transform.parent.Cast<Transform>(), t => t.name.StartsWith("Gorilla"));
    }

    [Fact]
    public void CatchAndThrowKillsTheEnemyAndFlingsItsCopyAsAPlayerWeapon()
    {
        StartScene();
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(-30, 0, 0));
        enemy.health = 3;
        enemy.Respawn();
        FlyingCompanion catcher = MakeCatcher(new Vector3(0, 5, 0), 30f);
        EngineLoop.Step();

        catcher.StartRunning();
        EngineLoop.Run(2f);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, enemy.VitalityStatus);
        // The thrown copy must be the only DirectHitWeapon in the scene, player-sided, dealing
        // 300, on the PlayerWeapon layer and without the enemy's ActiveBattleEntity component.
        DirectHitWeapon weapon = Assert.Single(UnityEngine.Object.FindObjectsOfType<DirectHitWeapon>());
        Assert.Equal(BattleEntity.Side.Player, weapon.sidedWith);
        Assert.Equal(300, weapon.damage);
        Assert.Equal(LayerMask.NameToLayer("PlayerWeapon"), weapon.gameObject.layer);
        Assert.Null(weapon.GetComponent<ActiveBattleEntity>());
        Assert.True(weapon.IsSpawned);

        EngineLoop.Run(2f);
        // 2 s later the copy has despawned, after flying along flyDir past x -60.
        Assert.False(weapon.IsSpawned);
        Assert.True(weapon.transform.position.x < -60f, "thrown copy at " + weapon.transform.position);
    }

    [Fact]
    public void CatchAndThrowInABossRunFlingsTheCopyIntoTheBoss()
    {
        StartScene();
        player.health = 10;
        BossEntity boss = StartRun("1-1-3");
        EngineLoop.Run(2.5f);
        // After 2.5 s the enemy is placed 10 ahead of the hero, between the hero and the boss,
        // which is about 17 to 20 ahead.
        ActiveBattleEntity enemy = MakeEnemy("enemy", player.transform.position + new Vector3(-10, 0, 0));
        enemy.health = 3;
        enemy.Respawn();
        FlyingCompanion catcher = MakeCatcher(player.transform.position + new Vector3(0, 5, 0), 60f);
        EngineLoop.Step();

        catcher.StartRunning();
        EngineLoop.Run(4f);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, enemy.VitalityStatus);
        // The boss must die too; the health test gives 1-1-3's boss 300, and the same catcher's
        // copy deals 300 in the test before this one.
        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, boss.VitalityStatus);
    }

    [Fact]
    public void EntityTurnedIntoAnAnimalIsHarmlessThenGetsItsOwnLookBack()
    {
        StartScene();
        CharacterChanger changer = AddChild<CharacterChanger>("changer", null);
        SkeletonAnimation sheep = AddChild<SkeletonAnimation>("sheep", null);
        sheep.gameObject.SetActive(false);
        changer.enemyAnimalList.Add(sheep);
        ActiveBattleEntity enemy = MakeEnemy("enemy", new Vector3(30, 0, 0));
        SkeletonAnimation own = AddChild<SkeletonAnimation>("skel", enemy.transform);
        enemy.Respawn();
        EngineLoop.Step();

        // ChangeToAnimal swaps in a copy of the inactive sheep under the enemy, hides the enemy's
        // own skeleton and drops its damage to 0.
        enemy.ChangeToAnimal(1f);
        SkeletonAnimation animal = enemy.AnimationTarget;
        Assert.NotSame(own, animal);
        Assert.Same(enemy.transform, animal.transform.parent);
        Assert.False(own.gameObject.activeSelf);
        Assert.Equal(0, enemy.ActualDamage);

        EngineLoop.Run(0.5f);
        // A second change while the enemy is still an animal must keep the same copy rather than
        // make another.
        enemy.ChangeToAnimal(1f);
        Assert.Same(animal, enemy.AnimationTarget);

        EngineLoop.Run(1.2f);
        Assert.Same(own, enemy.AnimationTarget);
        Assert.True(own.gameObject.activeSelf);
        Assert.Same(enemy.transform, own.transform.parent);
        Assert.False(enemy.IsDisarmed);
        // This uses == because a destroyed Unity object equals null only through
        // UnityEngine.Object's overloaded ==, which Assert.Null does not use.
        Assert.True(animal == null, "the animal copy is destroyed");

        // Changed twice before a restore, it still gets its own look back.
        changer.ChangeCharacterRandomWithType(enemy, BattleEntity.ChangeAnimalType.Sheep, enemy.transform.position);
        changer.ChangeCharacterRandomWithType(enemy, BattleEntity.ChangeAnimalType.Sheep, enemy.transform.position);
        changer.RestoreCharacter(enemy);
        EngineLoop.Step();
        Assert.Same(own, enemy.AnimationTarget);
        Assert.True(own.gameObject.activeSelf);
        // No copies may be left under the changer after the restore.
        Assert.Empty(changer.transform.Cast<Transform>());
    }

    // ---- the scene ----

    /// <summary>
    /// A scene with the shipped forest part's ground laid from x 60 to -270, the run's controller, a
    /// target running toward -x at 10 per second and a hero following it; score tracking on and game
    /// events recorded.
    /// </summary>
    private void StartScene()
    {
        EngineLoop.Reset();
        WorldPart part = Resources.Load<WorldPart>("WorldParts/forest_part2");
        // Eleven copies of the part, 30 apart, at x 45, 15, -15 and so on down to -255; the loop
        // stops once x reaches -285.
        for (float x = 45f; x > -260f; x -= 30f)
        {
            UnityEngine.Object.Instantiate(part).transform.position = new Vector3(x, 0, 0);
        }
        AddChild<GameSoundManager>("sound", null);
        ic = AddChild<IngameController>("ingame", null);
        ic.playerSpawnNode = new GameObject("spawn").transform;
        ic.playerTarget = AddChild<PlayerTarget>("target", null);
        ic.gapFillController = AddChild<GapFillController>("gapfill", null);
        // A single speed level of 10, the speed the carrier test expects the target to return to.
        ic.speedPerLevel = new[] { 10f };
        GameObject hero = new GameObject("hero");
        hero.AddComponent<BoxCollider>();
        player = hero.AddComponent<BoostablePlayerCharacter>();
        player.sidedWith = BattleEntity.Side.Player;
        player.heroVisuals = new GameObject("heroVisuals");
        player.heroVisuals.transform.parent = hero.transform;
        hero.AddComponent<PlayerController>();
        ic.SetPlayerHero(player);
        player.StartRunning();
        ic.playerTarget.CurrentRunSpeed = 10f;
        ic.playerTarget.Paused = false;
        // Score tracking is a private field, switched on here through reflection; the score
        // assertions depend on it.
        typeof(IngameController).GetField("tracking", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ic, true);
        // The handler is removed before it is added, so it is attached once even if StartScene
        // runs twice on this instance.
        Singleton<EventController>.Instance.EventListeners -= OnEvent;
        Singleton<EventController>.Instance.EventListeners += OnEvent;
        EngineLoop.Step();
    }

    /// <summary>
    /// The run of the given level (difficulty-map-level) begun as the checkpoint screen begins it and
    /// started as GameInitializer starts it: the boss the game chose (the level's, or in an arena
    /// mode the opponent's; 1-1-3's is anubis, 1-1-1 has none) 20 ahead of the hero, and the given
    /// cards owned at level 1 and selected; returns the boss.
    /// </summary>
    private BossEntity StartRun(string level, params string[] cards)
    {
        GameState state = Singleton<GameState>.Instance;
        foreach (string id in cards)
        {
            // Each card is added at level 1 with no fragments and its slot closed, then selected.
            state.cardManage.AddCard(id, 1, 0, false);
            state.SelectCard(id);
        }
        int[] savedLevel = state.pveHandler.SelectLevel;
        // "1-1-3" becomes {0, 0, 2}, each part minus one; the profile's selection holds this only
        // for BeginGame and is put back right after.
        state.pveHandler.SelectLevel = level.Split('-').Select(n => int.Parse(n) - 1).ToArray();
        Singleton<GameController>.Instance.BeginGame();
        state.pveHandler.SelectLevel = savedLevel;
        ic.boosters = AddChild<BoosterController>("boosters", null);
        ic.bossBoosters = AddChild<BoosterController>("bossBoosters", null);
        ic.comboController = AddChild<ComboController>("combo", null);
        AddChild<FadingCanvas>("fade", null);
        ic.BossSpawnNode = new GameObject("bossSpawn").transform;
        // The boss spawns here, 20 ahead of the hero's start along the run.
        ic.BossSpawnNode.position = new Vector3(-20, 0, 0);
        ic.PreInitialize();
        ic.StartGame();
        return ic.BossInstance;
    }

    private void OnEvent(GameEvent e, object data)
    {
        events.Add(new KeyValuePair<GameEvent, object>(e, data));
    }

    private static T AddChild<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        return go.AddComponent<T>();
    }

    private static Camera MakeCamera()
    {
        Camera cam = AddChild<Camera>("camera", null);
        // Tagged MainCamera, the tag Unity uses to find the main camera; an orthographicSize of 10
        // shows 10 units above and below its centre.
        cam.gameObject.tag = "MainCamera";
        cam.orthographicSize = 10f;
        return cam;
    }

    private static ActiveBattleEntity MakeEnemy(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        // The body's box, standing on the ground, and a trigger box the same size that meets the hero.
        go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        BoxCollider hitBox = go.AddComponent<BoxCollider>();
        hitBox.center = new Vector3(0, 0.5f, 0);
        hitBox.isTrigger = true;
        go.layer = LayerMask.NameToLayer("EnemyLayer");
        ActiveBattleEntity enemy = go.AddComponent<ActiveBattleEntity>();
        enemy.sidedWith = BattleEntity.Side.Enemy;
        return enemy;
    }

    /// <summary>A rocket placed at localPosition in a world part, its body kinematic (it flies by MovePosition).</summary>
    private static T MakeRocket<T>(Vector3 localPosition) where T : RocketBattleEntity
    {
        GameObject go = new GameObject("rocket");
        go.transform.parent = new GameObject("part").transform;
        go.transform.localPosition = localPosition;
        // The part root sits at the origin, so the local position is also the world position until
        // Respawn moves the rocket; rb is read straight after AddComponent, so it must already be
        // set by then.
        go.AddComponent<T>().rb.isKinematic = true;
        return go.GetComponent<T>();
    }

    /// <summary>A Carrier or a RunningCarrier under the controller: its carrier node, Activate and Deactivate.</summary>
    private (GameObject node, Action activate, Action deactivate) MakeCarrier(bool running)
    {
        GameObject go = new GameObject("carrier");
        go.transform.parent = ic.transform;
        AddChild<SkeletonAnimation>("skeleton", go.transform);
        GameObject node = new GameObject("node");
        node.transform.parent = go.transform;
        GameObject visuals = new GameObject("visuals");
        visuals.transform.parent = go.transform;
        // The running kind also needs run animations and a side. Both kinds carry at 40, the speed
        // the carrier test checks, and play event:/carry, the path the sound check looks up.
        if (running)
        {
            RunningCarrier c = go.AddComponent<RunningCarrier>();
            c.carrierNode = node;
            c.visualsParent = visuals;
            c.RunAnimationName = "run";
            c.RunAnimationName2 = "run2";
            c.walkAnimation = "run";
            c.carrySpeed = 40f;
            c.flightAcceleration = 200f;
            c.arrivalTime = 0.2f;
            c.departTime = 0.2f;
            c.sidedWith = BattleEntity.Side.Player;
            c.carryingAudio = "event:/carry";
            return (node, () => c.Activate(), () => c.Deactivate());
        }
        Carrier carrier = go.AddComponent<Carrier>();
        carrier.carrierNode = node;
        carrier.visualsParent = visuals;
        carrier.flyAnimationName = "fly";
        carrier.carryAnimationName = "carry";
        carrier.carrySpeed = 40f;
        carrier.flightAcceleration = 200f;
        carrier.arrivalTime = 0.2f;
        carrier.departTime = 0.2f;
        carrier.carryingAudio = "event:/carry";
        return (node, () => carrier.Activate(), () => carrier.Deactivate());
    }

    private static T MakeCollectable<T>(string name, Vector3 position) where T : Collectable
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = true;
        T collectable = go.AddComponent<T>();
        // Respawned on creation, so the item is live before any companion starts.
        collectable.Respawn();
        return collectable;
    }

    /// <summary>A flying companion at the given point that catches an enemy within 30 and throws its copy (toward -x outside a boss run).</summary>
    private static FlyingCompanion MakeCatcher(Vector3 position, float flyDistance)
    {
        FlyingCompanion catcher = MakeCompanion("catcher");
        // This overwrites the (0, 5) set by MakeCompanion.
        catcher.transform.position = position;
        SeekCatchAction act = catcher.gameObject.AddComponent<SeekCatchAction>();
        act.attackRadius = 30f;
        act.flySpeed = 20f;
        act.flyDistance = flyDistance;
        act.flyDir = new Vector3(-1, 0, 0);
        act.attributes = new[] { 1f, 0f, 3f };
        return catcher;
    }

    /// <summary>A player-side flying companion above the hero, with a skeleton.</summary>
    private static FlyingCompanion MakeCompanion(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(0, 5, 0);
        FlyingCompanion companion = go.AddComponent<FlyingCompanion>();
        companion.sidedWith = BattleEntity.Side.Player;
        companion.damage = 1;
        AddChild<SkeletonAnimation>("skel", go.transform);
        return companion;
    }
}
