/*
 * Drives the running game through EngineLoop in xUnit tests, covering world generation, score,
 * speed-ups, pause, revive, end of run, camera shake and time layers. The constructor subscribes
 * OnEvent, so every event the game raises goes into one ordered list, which Count and the tests
 * read. Each test first calls BuildRun or StartMiniRun. Both reset EngineLoop and create the scene
 * objects in code, filling the ic, target and hero fields. The test then advances time with Step
 * or Run and asserts on objects and recorded events. The saved fields snapshot shared statics and
 * singletons when the instance is built, and Dispose writes them back so later tests start from
 * the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The run. Each test builds the few scene objects a rule needs in code (a whole run
/// through GameInitializer where the rule is the run's own joining, else the IngameController with
/// its player target and a hero) and steps the engine loop.
/// </summary>
public class RunTests : IDisposable
{
    /// <summary>
    /// Ordered log of every event and its data, filled by OnEvent. Tests read Value for payloads
    /// such as the RunDone dictionary or the revive source string.
    /// </summary>
    private readonly List<KeyValuePair<GameEvent, object>> events = new List<KeyValuePair<GameEvent, object>>();
    /// <summary>
    /// ic, target and hero are set by both BuildRun and StartMiniRun. world, provider and gi are
    /// set only by BuildRun and stay null in mini runs.
    /// </summary>
    private IngameController ic;
    private PlayerTarget target;
    private BoostablePlayerCharacter hero;
    private GameObject world;
    private NativeWorldDataProvider provider;
    private GameInitializer gi;

    // What the tests change in the shared statics and singletons, put back by Dispose.
    private readonly WorldType savedWorldType = GameInitializer.currentWorldType;
    /// <summary>
    /// Kept as an array in region, sub-level, difficulty order; Dispose restores them by index 0, 1
    /// and 2 in that order.
    /// </summary>
    private readonly int[] savedIndexes = { GameInitializer.currentRegionIndex, GameInitializer.currentSubLvIndex, GameInitializer.currentDiffIndex };
    private readonly GameObject savedBoss = GameInitializer.BossPrefab;
    private readonly GameController.GameMode savedMode = GameController.CurrentGameMode;
    private readonly GameController.MainMenuShotcut savedShotcut = GameController.CurrentShotcut;
    /// <summary>
    /// SceneToLoad and LastRunTime are written back through reflection in Dispose rather than by
    /// plain assignment.
    /// </summary>
    private readonly string savedScene = Singleton<GameController>.Instance.SceneToLoad;
    private readonly float savedRunTime = Singleton<GameController>.Instance.LastRunTime;
    private readonly int savedBestDistance = Singleton<GameState>.Instance.BestRunningDistance;
    private readonly int savedBestScore = Singleton<GameState>.Instance.BestScore;
    /// <summary>
    /// Only the gem balance is saved, because the revive tests change only gems.
    /// </summary>
    private readonly int savedGems = Singleton<GameState>.Instance.Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS);

    /// <summary>
    /// xUnit builds a new instance for each test, so the field initializers above take a fresh
    /// snapshot before every test. The subscription is in place before any scene is built, so
    /// events from BuildRun's first step are recorded too.
    /// </summary>
    public RunTests()
    {
        Singleton<EventController>.Instance.EventListeners += OnEvent;
    }

    public void Dispose()
    {
        // Unsubscribing first stops the singleton from calling into this finished instance during
        // later tests.
        Singleton<EventController>.Instance.EventListeners -= OnEvent;
        // The loop and both pools are emptied so objects from this test cannot reach the next one.
        EngineLoop.Reset();
        ObjectPool.Release();
        ObjectPool.ReleaseDefaultObjects();
        // Clears the server reply folder that the gem revive test may have set.
        GameServer.ResponseFolder = null;
        GameInitializer.currentWorldType = savedWorldType;
        GameInitializer.currentRegionIndex = savedIndexes[0];
        GameInitializer.currentSubLvIndex = savedIndexes[1];
        GameInitializer.currentDiffIndex = savedIndexes[2];
        GameInitializer.BossPrefab = savedBoss;
        GameController.CurrentGameMode = savedMode;
        GameController.CurrentShotcut = savedShotcut;
        GameController gc = Singleton<GameController>.Instance;
        typeof(GameController).GetProperty("SceneToLoad").SetValue(gc, savedScene);
        typeof(GameController).GetProperty("LastRunTime").SetValue(gc, savedRunTime);
        // scoreExtra and coinExtra are set back to 1 instead of to saved values.
        gc.scoreExtra = 1.0f;
        gc.coinExtra = 1.0f;
        GameState state = Singleton<GameState>.Instance;
        state.BestRunningDistance = savedBestDistance;
        state.BestScore = savedBestScore;
        state.Wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, savedGems);
        // Undoes the mission instantiated in the end-of-run test and the arena listener it may
        // have set up.
        state.MissionStatus.Reset();
        state.ArenaOffice.LocalEnd();
    }

    private void OnEvent(GameEvent e, object data)
    {
        events.Add(new KeyValuePair<GameEvent, object>(e, data));
    }

    /// <summary>
    /// Linear count over the log; gives 0 when the event never fired.
    /// </summary>
    private int Count(GameEvent e)
    {
        return events.Count(p => p.Key == e);
    }

    // ---- start-up and world generation ----

    [Theory]
    [InlineData(WorldType.Fixed, typeof(FixedWorldGenerator), 40f)]
    [InlineData(WorldType.Tutorial, typeof(FixedWorldGenerator), 350f)]
    [InlineData(WorldType.Endless, typeof(EndlessWorldGenerator), 40f)]
    [InlineData(WorldType.Classic, typeof(ClassicEndlessWorldGenerator), 40f)]
    [InlineData(WorldType.Match, typeof(MatchEndlessWorldGenerator), 40f)]
    public void GameInitializerPicksTheGeneratorOfTheWorldType(WorldType type, Type generator, float destroyDistance)
    {
        // Each row pairs a world type with the generator class and destroy distance expected for
        // it. Only the tutorial row expects 350 instead of 40.
        BuildRun(type);
        // A second step after the one inside BuildRun, taken before the chosen generator is read.
        EngineLoop.Step();

        Assert.Equal(generator, gi.WorldGenerator.GetType());
        Assert.Equal(destroyDistance, gi.WorldGenerator.DestroyDistance);
        // EngineLoop.Exceptions holds anything thrown inside the loop. Keeping it empty makes a
        // start-up that fails quietly fail the test.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RunStartsOneSecondAfterTheWorldIsBuiltWithTheHeroAtTheSpawnNode()
    {
        // The spawn node is moved inside beforeStart, before the initializer is activated, so the
        // hero is expected to be placed at x 5.
        BuildRun(WorldType.Fixed, () => ic.playerSpawnNode.position = new Vector3(5, 0, 0));
        // 0.9 s is just short of the one-second delay, so the run must not have started yet and
        // the target stays paused.
        EngineLoop.Run(0.9f);

        Assert.Equal(5f, ic.Player.transform.position.x);
        Assert.Equal(0, Count(GameEvent.RunStarted));
        Assert.True(target.Paused);

        // Another 0.2 s carries the total past one second. The start speed of 10 is
        // speedPerLevel[0] from AddHelpers.
        EngineLoop.Run(0.2f);

        Assert.Equal(1, Count(GameEvent.RunStarted));
        Assert.Equal(10f, target.CurrentRunSpeed);
        Assert.False(target.Paused);
        Assert.False(ic.playerSpawnNode.gameObject.activeSelf);
    }

    [Fact]
    public void EveryListedLevelLaysItsFixedSegmentsThenRepeatsItsCycleSegments()
    {
        int levels = 0;
        // d counts up while level (0, 0, d) exists, and r counts up while a region has any levels.
        // Every (d, r, l) combination builds a fresh run and adds one to levels.
        for (int d = 0; GameDatas.levels.GetLevelData(0, 0, d) != null; d++)
        {
            for (int r = 0; GameDatas.levels.GetRegionLevelCount(r) > 0; r++)
            {
                for (int l = 0; l < GameDatas.levels.GetRegionLevelCount(r); l++, levels++)
                {
                    GameInitializer.currentDiffIndex = d;
                    GameInitializer.currentRegionIndex = r;
                    GameInitializer.currentSubLvIndex = l;
                    var added = new List<string>();
                    // The listener is attached before the initializer starts, so the very first
                    // parts laid are captured by name.
                    BuildRun(WorldType.Fixed, () => world.GetComponent<FixedWorldGenerator>().WorldPartAddedListeners += p => added.Add(p.name));
                    EngineLoop.Run(2f);

                    WorldDataProvider.LevelDefinition data = provider.GetLevelData();
                    // The expected order is the fixed segments, then the cycle segments four times
                    // in a row. Take(added.Count) compares only the prefix that 2 s of running
                    // actually laid.
                    var expected = data.fixedSegments.Concat(Enumerable.Repeat(data.cycleSegments, 4).SelectMany(c => c)).Select(p => p.name);
                    // The message labels the level 1-based, so d 0, r 0, l 1 reads "level 1-1-2".
                    Assert.True(added.Count >= 3, "level " + (d + 1) + "-" + (r + 1) + "-" + (l + 1));
                    Assert.Equal(expected.Take(added.Count), added);
                    Assert.Empty(EngineLoop.Exceptions);
                }
            }
        }
        Assert.Equal(10, levels);
    }

    [Fact]
    public void PartsAreChainedEdgeToEdgeAlongMinusXAndDroppedBehindThePlayer()
    {
        var added = new List<WorldPart>();
        var removed = new List<WorldPart>();
        BuildRun(WorldType.Fixed, () =>
        {
            WorldGenerator g = world.GetComponent<FixedWorldGenerator>();
            g.WorldPartAddedListeners += p => added.Add(p);
            g.WorldPartRemovedListeners += p => removed.Add(p);
        });
        EngineLoop.Run(3f);

        Assert.True(added.Count >= 3);
        for (int i = 1; i < added.Count; i++)
        {
            // A part's world min x is its position plus bounds centre minus extents. For example,
            // a 20-wide part at x 0 spans -10 to 10, so the next 20-wide part must sit at x -20
            // for its max x to be -10.
            Bounds a = added[i - 1].GetBounds(), b = added[i].GetBounds();
            float previousMinX = added[i - 1].transform.position.x + a.center.x - a.extents.x;
            float maxX = added[i].transform.position.x + b.center.x + b.extents.x;
            Assert.True(Mathf.Abs(previousMinX - maxX) < 0.01f, "part " + i + " does not touch the one before");
        }
        // After 3 s, nothing is far enough behind to be dropped yet.
        Assert.Empty(removed);

        EngineLoop.Run(10f);

        // The first part laid is the first one removed.
        Assert.Same(added[0], removed[0]);
        Bounds first = added[0].GetBounds();
        // When removed, the whole first part lies at least 40 units on the +x side of the target,
        // which matches the Fixed destroy distance of 40.
        Assert.True(added[0].transform.position.x + first.center.x - first.extents.x - target.transform.position.x >= 40f);
        Assert.False(added[0].gameObject.activeSelf);
        // At most four parts are alive at any one time.
        Assert.True(added.Count - removed.Count <= 4);
    }

    [Fact]
    public void EndlessWorldGoesStartFixedThenRandomAndTransitionSectionsWithDifficultyRising()
    {
        var added = new List<string>();
        BuildRun(WorldType.Endless, () => world.GetComponent<EndlessWorldGenerator>().WorldPartAddedListeners += p => added.Add(p.name));
        EngineLoop.Run(45f);

        var sections = new List<string>();
        foreach (string name in added)
        {
            // Names look like "randA_d0a", so the text before '_' is the section. "start" has no
            // underscore and stays whole.
            string section = name.Split('_')[0];
            // Runs of parts from the same section collapse into one entry, so the list records
            // section changes.
            if (sections.Count == 0 || sections[sections.Count - 1] != section)
            {
                sections.Add(section);
            }
        }
        Assert.Equal(new[] { "start", "fixedA", "randA", "transA", "randA", "transA" }, sections.Take(6));
        // From the third entry on, even offsets must be randA and odd offsets transA, so random
        // and transition sections alternate with no other section in between.
        Assert.True(sections.Skip(2).Select((s, i) => s == (i % 2 == 0 ? "randA" : "transA")).All(ok => ok));
        // Five section changes raise the difficulty: the later sections come from their next part set.
        int firstHarder = added.FindIndex(n => n.Contains("_d1"));
        Assert.True(firstHarder > 0, "difficulty never rose");
        // No third-difficulty part appears before the first second-difficulty part, so difficulty
        // rises one step at a time.
        Assert.DoesNotContain(added.Take(firstHarder), n => n.Contains("_d2"));
        // 20 is the third and last speed level.
        Assert.Equal(20f, target.CurrentRunSpeed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FeverSwapsTheWorldForAFeverSectionAndBringsItBackWithoutSpawningTwice()
    {
        var alive = new List<WorldPart>();
        BuildRun(WorldType.Endless, () =>
        {
            WorldGenerator g = world.GetComponent<EndlessWorldGenerator>();
            g.WorldPartAddedListeners += p => alive.Add(p);
            g.WorldPartRemovedListeners += p => alive.Remove(p);
        });
        // 2.5 s lets the endless world lay several parts before fever starts.
        EngineLoop.Run(2.5f);
        FeverController fever = SceneSingleton<FeverController>.Instance;
        // A shorter fever keeps the test fast; the 2.5 s run below outlasts it.
        fever.feverDuration = 2f;
        // A copy of the parts alive before fever, used to check their state during and after
        // fever.
        var stashed = new List<WorldPart>(alive);

        // 100 diamonds are expected to start fever at once, with no step in between.
        ic.ResourceCollected(IngameCollectables.Diamond, 100);

        Assert.True(fever.InFever);
        // The fever part arrives through the same added listener, so it ends up last in alive.
        Assert.Equal("fever_part", alive.Last().name);
        // The parts from before fever are hidden but must not be spawned again later.
        Assert.All(stashed, p => Assert.False(p.gameObject.activeSelf));
        WorldPart feverPart = alive.Last();

        EngineLoop.Run(2.5f);

        Assert.False(fever.InFever);
        Assert.False(feverPart.gameObject.activeSelf);
        // Each earlier part is either active again or was removed in the meantime.
        Assert.All(stashed, p => Assert.True(p.gameObject.activeSelf || !alive.Contains(p)));
        EngineLoop.Run(0.5f);
        // Spawned reads the part's private list. A part brought back may not hold more spawned
        // objects than it has respawn entries, which would happen if it spawned a second time.
        Assert.All(stashed, p => Assert.True(Spawned(p).Count <= p.getRespawnsInfoList.Count, p.name + " spawned its objects twice"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PartSpawnsPooledObjectsWithinCreateDistanceAndReturnsThemOnceAfterDestroyDistance()
    {
        // No run scene is built here, so the loop is reset directly.
        EngineLoop.Reset();
        // The prototype's name matches the "gem" placeholders that MakePart creates.
        AddPrototype("gem");
        // Gems at local x 8, 0 and -8 on a part at the origin, so their world x equals these
        // values.
        WorldPart part = MakePart("part", 20f, new[] { 8f, 0f, -8f });
        part.gameObject.SetActive(true);
        Transform runner = new GameObject("target").transform;
        runner.position = new Vector3(50, 0, 0);
        // The expected counts follow from x gaps with both distances at 10. At runner 50, the
        // nearest gem is 42 ahead, so none spawn. At 15, gem 8 is 7 ahead, giving 1. At -5, gem 8
        // is 13 behind and returned, gem 0 is 5 behind, and gem -8 is 3 ahead, giving 2. At -30,
        // all are 22 or more behind, giving 0.
        part.CreateDistance = 10f;
        part.DestroyDistance = 10f;
        part.Target = runner;
        part.Initialize();
        part.Respawn();
        EngineLoop.Run(0.2f);
        Assert.Equal(0, ActiveGems(part));

        runner.position = new Vector3(15, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.Equal(1, ActiveGems(part));

        runner.position = new Vector3(-5, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.Equal(2, ActiveGems(part));

        runner.position = new Vector3(-30, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.Equal(0, ActiveGems(part));
        part.Despawn();
        EngineLoop.Run(0.2f);
        // Despawn hides the part itself once the loop has run.
        Assert.False(part.gameObject.activeSelf);

        // Each of the three returned gems is handed out once.
        var taken = new HashSet<Collectable>();
        // Three gets must give three distinct objects. If a gem had been returned twice, the pool
        // would hand one object out twice and the set would stay smaller.
        for (int i = 0; i < 3; i++)
        {
            taken.Add(ObjectPool.Get<Collectable>("gem"));
        }
        Assert.Equal(3, taken.Count);
    }

    [Fact]
    public void PlaceholdersCarryingTheirPrefabsCollectableStayHiddenBesideThePooledInstances()
    {
        EngineLoop.Reset();
        AddPrototype("gem");
        WorldPart part = MakePart("part", 20f, new[] { 8f, -8f });
        // The placeholders get their own Collectable, the way a prefab's copy would carry one.
        foreach (Transform child in part.transform)
        {
            if (child.name == "gem")
            {
                child.gameObject.AddComponent<Collectable>();
            }
        }
        part.gameObject.SetActive(true);
        part.CreateDistance = 20f;
        part.DestroyDistance = 20f;
        // A target at the origin with create distance 20 covers both gems at x 8 and -8.
        part.Target = new GameObject("target").transform;
        part.Initialize();
        part.Respawn();
        EngineLoop.Run(0.2f);

        // Two, not four, so the placeholders themselves stay hidden and only the pooled instances
        // count.
        Assert.Equal(2, ActiveGems(part));
    }

    [Fact]
    public void GemTrailIsLaidAlongNumberedNodesAndGatheredByItsPart()
    {
        EngineLoop.Reset();
        AddPrototype("diamond_circle_1");
        WorldPart part = MakePart("part", 40f, new float[0]);
        // Nodes 1 and 2 at x 10 and -10, no node 3, and node 4 at x -30.
        SplineTrailCreator trail = MakeTrail(part.transform, new Vector3(10, 1, 0), new Vector3(-10, 1, 0), null, new Vector3(-30, 1, 0));
        trail.DrawStrightLine = true;
        trail.spawnThickness = 2;
        part.gameObject.SetActive(true);

        // Once the part is active, the creator component is expected to be gone from the trail
        // object.
        Assert.Null(trail.gameObject.GetComponent<SplineTrailCreator>());
        part.Initialize();
        // The trail's gems show up in the part's respawn list after Initialize, as pooled spawns
        // like the part's own gems.
        List<WorldPart.RespawnsInfo> gems = part.getRespawnsInfoList;
        Assert.All(gems, g => Assert.Equal("diamond_circle_1", g.name));
        // Every 2 units from node 1 to short of node 2; node 4 follows a gap and is not used.
        Assert.Equal(new[] { 10f, 8f, 6f, 4f, 2f, 0f, -2f, -4f, -6f, -8f }, gems.Select(g => (float)Math.Round(g.position.x, 3)));
    }

    [Fact]
    public void CurvedGemTrailSpawnsThicknessGemsPerSegmentStartingOnEachNode()
    {
        EngineLoop.Reset();
        // The object stays inactive while the trail and its fields are set up; activating it at
        // the end makes the trail spawn its gems.
        GameObject go = new GameObject("trail");
        go.SetActive(false);
        // Three nodes dipping from y 3 to y 0 and back up give a curved path of two segments.
        SplineTrailCreator trail = MakeTrail(go.transform, new Vector3(-10, 3, 0), new Vector3(-20, 0, 0), new Vector3(-30, 3, 0));
        trail.spawnThickness = 4;
        trail.width = 0f;
        trail.diamondType = DiamondDictionary.DiamondType.diamondStar_0;
        go.SetActive(true);

        // Only children named "diamond_star_1" are collected, in hierarchy order.
        List<Vector3> gems = go.GetComponentsInChildren<Transform>(true).Where(t => t.name == "diamond_star_1").Select(t => t.position).ToList();
        // Two segments times a spawn thickness of 4 gives 8 gems.
        Assert.Equal(8, gems.Count);
        Assert.True(Vector3.Distance(gems[0], new Vector3(-10, 3, 0)) < 1e-4f);
        // Index 4 is the first gem of the second segment, placed on node 2.
        Assert.True(Vector3.Distance(gems[4], new Vector3(-20, 0, 0)) < 1e-4f);
        // The second gem lies strictly between nodes 1 and 2 in x.
        Assert.True(gems[1].x < -10f && gems[1].x > -20f);
    }

    [Fact]
    public void MovingObstacleStartsWhenThePlayerIsNearAndRunsFasterAtHigherSpeed()
    {
        StartMiniRun();
        // 20 is twice the first speed level of 10.
        target.CurrentRunSpeed = 20f;
        GameObject go = new GameObject("mover");
        go.SetActive(false);
        // The mover is 20 units from the hero at x 0, beyond its start distance of 10.
        go.transform.position = new Vector3(-20, 0, 0);
        MovingWorldPart mover = go.AddComponent<MovingWorldPart>();
        mover.divisionObject = new GameObject[0];
        mover.linearVelocity = new Vector3(0, 2, 0);
        mover.duration = 1f;
        mover.startMoveDeltaX = 10f;
        go.SetActive(true);
        EngineLoop.Run(0.5f);
        Assert.Equal(0f, go.transform.position.y);

        // At -15 the player is 5 units from the mover, inside the start distance.
        MoveTo(-15f);
        EngineLoop.Run(0.25f);
        // Twice the first speed: twice the velocity for half the time.
        Assert.InRange(go.transform.position.y, 0.85f, 1.1f);
        EngineLoop.Run(1f);
        // Velocity 2 times duration 1 is a 2-unit trip, finished after 0.5 s at double speed, so y
        // stays at 2.
        Assert.InRange(go.transform.position.y, 1.9f, 2.1f);
    }

    // ---- score, distance and speed-ups ----

    [Fact]
    public void ScoreAddsDistanceRoundedDiamondsDestructionAndEnemies()
    {
        StartMiniRun();
        ic.distanceScoreMultiplier = 1f;
        ic.diamondScoreMultiplier = 2f;
        ic.diamondCountMultiplier = 1.5f;

        // Moving back to -100 after -400 does not lower the distance already reached.
        MoveTo(-400f);
        EngineLoop.Step();
        MoveTo(-100f);
        EngineLoop.Step();
        // Per the formula below, ceil(37 x 1.5) is 56, plus 3 gives 59, rounded up to 60 and
        // doubled to 120.
        ic.ResourceCollected(IngameCollectables.Diamond, 37);
        ic.ResourceCollected(IngameCollectables.AdditionDiamond, 3);
        ic.ResourceCollected(IngameCollectables.Destruction, 15);
        ic.ResourceCollected(IngameCollectables.Enemy, 10);

        Assert.Equal(200f, ic.DistanceTravelled);
        // 200 + 2 x roundUp10(ceil(37 x 1.5) + 3 = 59) + 15 + 10
        Assert.Equal(345f, ic.Score);
    }

    [Fact]
    public void HundredMetersAchievedFiresOncePerFrameForEachHundredMeters()
    {
        StartMiniRun();
        // One jump covers several hundred-meter marks at once.
        MoveTo(-700f);
        EngineLoop.Step();
        EngineLoop.Step();
        // After two steps only one event has fired, because the event fires at most once per
        // frame.
        Assert.Equal(1, Count(GameEvent.HundredMetersAchieved));

        EngineLoop.Run(0.1f);
        // Later frames make up the remaining marks, and the count stops at 3 for this distance.
        Assert.Equal(3, Count(GameEvent.HundredMetersAchieved));
    }

    [Fact]
    public void SpeedUpStartsAfterSpeedUpTimeAndRaisesTheSpeedLevelAfterTheTransition()
    {
        StartMiniRun(speedUpTime: 2f);
        Theme theme = new GameObject("theme").AddComponent<Theme>();
        theme.gameObject.SetActive(false);
        var started = new List<bool>();
        int speedUps = 0;
        // The listener passes needSpeedUp on to TransitionToTheme itself, so the speed change
        // waits for that transition.
        ic.SpeedUpTransitionStartedListeners += needSpeedUp =>
        {
            started.Add(needSpeedUp);
            ic.TransitionToTheme(theme, needSpeedUp);
        };
        ic.SpeedUpListeners += () => speedUps++;

        // With speedUpTime 2 at speed 10, the threshold is 20 units, so -19 is still short of it.
        MoveTo(-19f);
        EngineLoop.Step();
        Assert.Empty(started);

        MoveTo(-21f);
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { true }, started);
        // The transition has started, but the speed stays 10 until it ends.
        Assert.Equal(10f, target.CurrentRunSpeed);

        EngineLoop.Run(0.6f);
        // After 1.1 s in total, the transition has ended and speed is at level two.
        Assert.Equal(15f, target.CurrentRunSpeed);
        Assert.Equal(1, speedUps);
        Assert.True(theme.gameObject.activeSelf);
        // The next speed-up waits for speedUpTime at the new speed: 30 units from here.
        MoveTo(-21f - 29f);
        EngineLoop.Step();
        Assert.Single(started);
    }

    [Fact]
    public void SpeedUpBoardRaisesTheSpeedLevelWhenThePlayerRunsOverIt()
    {
        StartMiniRun();
        // The hero needs a collider to set off the board's trigger.
        hero.gameObject.AddComponent<BoxCollider>();
        GameObject board = new GameObject("board");
        board.transform.position = new Vector3(-30, 0, 0);
        board.AddComponent<BoxCollider>().isTrigger = true;
        board.AddComponent<speedUpBoard>();
        // A rock collider moved onto the board must not raise the speed; only the player should.
        GameObject rock = new GameObject("rock");
        rock.AddComponent<BoxCollider>();
        rock.transform.position = new Vector3(-60, 0, 0);
        // The rock first sits away from the board and is then moved onto it, so the overlap is a
        // new entry.
        EngineLoop.Run(0.1f);
        rock.transform.position = new Vector3(-30, 0, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(10f, target.CurrentRunSpeed);

        MoveTo(-30f);
        EngineLoop.Run(0.1f);
        Assert.Equal(15f, target.CurrentRunSpeed);
    }

    // ---- pause ----

    [Fact]
    public void PauseStopsTimeAndTheRunTimerUntilResumed()
    {
        StartMiniRun();
        EngineLoop.Run(0.5f);
        ic.Paused = true;
        // One step applies the pause before the run time is sampled.
        EngineLoop.Step();
        float runTime = ic.runTimer.RunTime;
        EngineLoop.Run(0.5f);

        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(runTime, ic.runTimer.RunTime);

        ic.Paused = false;
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        // 0.5 s of unpaused running must add more than 0.4 s to the timer.
        Assert.True(ic.runTimer.RunTime > runTime + 0.4f);
    }

    [Fact]
    public void NestedSkillPausesKeepTimeStoppedUntilEachIsReleased()
    {
        StartMiniRun();
        // Skill pauses are counted: two sets need two releases before time runs again.
        ic.SkillPaused = true;
        ic.SkillPaused = true;
        EngineLoop.Step();
        Assert.Equal(0f, Time.timeScale);

        ic.SkillPaused = false;
        EngineLoop.Step();
        Assert.Equal(0f, Time.timeScale);

        ic.SkillPaused = false;
        EngineLoop.Step();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LosingFocusSuspendsTheGameAndOpensThePauseDialog()
    {
        StartMiniRun();
        new GameObject("loading").AddComponent<Loading>();
        // Simulates the application losing focus.
        EngineLoop.SendApplicationFocus(false);

        Assert.True(Singleton<GameController>.Instance.IsSuspended);
        Assert.True(SceneSingleton<UI_InGame>.Instance.IsPauseDialogVisible);
        Assert.True(ic.Paused);

        // Regaining focus clears the suspension, but the run stays paused.
        EngineLoop.SendApplicationFocus(true);
        Assert.False(Singleton<GameController>.Instance.IsSuspended);
        Assert.True(ic.Paused);
    }

    // ---- death and revive ----

    [Fact]
    public void FreeReviveFromASkillComesFirstOnceTheHeroIsReady()
    {
        StartMiniRun();
        // One free revive from a skill is available.
        hero.freeResurrectCount = 1;
        hero.Die(BattleEntity.DamageSourceType.Gap);
        // The hero stays dead while isReadyResurrect is still false.
        EngineLoop.Run(0.2f);
        Assert.Equal(BattleEntity.EntityVitalityStatus.Dead, hero.VitalityStatus);

        ic.isReadyResurrect = true;
        EngineLoop.Step();

        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, hero.VitalityStatus);
        Assert.Equal(0, hero.freeResurrectCount);
        // A free revive also grants the shield powerup.
        Assert.True(SceneSingleton<PowerupController>.Instance.IsActive(Powerup.powerType.shield));
        Assert.Equal("Free_By_Skill", events.Single(p => p.Key == GameEvent.PlayerResurrected).Value);
        Assert.False(SceneSingleton<UI_InGame>.Instance.IsResurrectDialogVisible);
    }

    [Fact]
    public void PaidReviveIsOfferedWithTheNextPackAndAnAdReviveResumesTheRunAndItsTimer()
    {
        StartMiniRun();
        UI_InGame ui = SceneSingleton<UI_InGame>.Instance;
        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(0.1f);

        Assert.True(ui.IsResurrectDialogVisible);
        Assert.Equal(0f, Time.timeScale);
        // The first offer costs 10 with no revives used yet.
        Assert.Equal((10, 0), (ui.ResurrectCost.cost, ui.ResurrectCount));

        // true chooses the ad revive, which the event data records as "WATCH_ADS".
        ui.AcceptResurrect(true);
        EngineLoop.Step();
        float runTime = ic.runTimer.RunTime;
        EngineLoop.Run(0.5f);

        Assert.Equal(BattleEntity.EntityVitalityStatus.Alive, hero.VitalityStatus);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ic.runTimer.RunTime > runTime + 0.4f, "the run timer stayed paused");
        Assert.True(ui.IsPauseButtonInteractable);
        Assert.Equal("WATCH_ADS", events.Single(p => p.Key == GameEvent.PlayerResurrected).Value);

        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(0.1f);
        // The second offer costs 20 and counts one revive used.
        Assert.Equal((20, 1), (ui.ResurrectCost.cost, ui.ResurrectCount));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GemReviveGoesThroughTheServerAndItsRefusalEndsTheRun(bool serverAnswers)
    {
        StartMiniRun();
        // 100 gems covers the 10-gem price.
        Singleton<GameState>.Instance.Wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 100);
        // When serverAnswers is true, the reply folder holds a "{}" answer for "shop/revive"; when
        // false, the folder is null and no answer comes.
        GameServer.ResponseFolder = serverAnswers ? TestSetup.ServerFolder(("shop/revive", "{}")) : null;
        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(0.1f);

        // false chooses paying with gems, which goes through the server.
        SceneSingleton<UI_InGame>.Instance.AcceptResurrect(false);
        EngineLoop.Run(1f);

        Assert.Equal(serverAnswers, hero.VitalityStatus == BattleEntity.EntityVitalityStatus.Alive);
        Assert.Equal(serverAnswers ? 1 : 0, Count(GameEvent.PlayerResurrected));
        Assert.Equal(serverAnswers ? 0 : 1, Count(GameEvent.RunDone));
        // Time scale is back to 1 whether the revive succeeded or the run ended.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TooFewGemsForAReviveLeadBackToTheOffer()
    {
        StartMiniRun();
        UI_InGame ui = SceneSingleton<UI_InGame>.Instance;
        ui.notEnoughGemsView = new GameObject("notEnoughGems");
        ui.notEnoughGemsView.SetActive(false);
        // 5 gems is below the first price of 10.
        Singleton<GameState>.Instance.Wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 5);
        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(0.1f);

        ui.AcceptResurrect(false);
        EngineLoop.Step();
        Assert.True(ui.notEnoughGemsView.activeSelf);
        Assert.False(ui.IsResurrectDialogVisible);

        // Closing the notice returns to the same offer, with the price and count unchanged.
        ui.CloseNotEnoughGems();
        Assert.False(ui.notEnoughGemsView.activeSelf);
        Assert.True(ui.IsResurrectDialogVisible);
        Assert.Equal((10, 0), (ui.ResurrectCost.cost, ui.ResurrectCount));
        ui.DenyResurrect();
        EngineLoop.Run(1f);

        // Denying leaves the gem balance untouched.
        Assert.Equal(5, Singleton<GameState>.Instance.Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS));
        Assert.Equal(1, Count(GameEvent.RunDone));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MissingReviveCostOffersNoGemPriceAndPayingEndsTheRun()
    {
        var shop = new GameDataPurchase();
        // Three revive packs with empty contents, so no gem price can be found.
        shop.LoadNewJson(Monsu.JSON.JSONObject.Parse(@"{""purchaseDefs"":[{""name"":""revivePack1"",""contents"":[]},
            {""name"":""revivePack2"",""contents"":[]},{""name"":""revivePack3"",""contents"":[]}]}"));
        // purchases is a static property, swapped through reflection and put back in finally even
        // if an assert fails.
        PropertyInfo purchases = typeof(GameDatas).GetProperty("purchases");
        object saved = purchases.GetValue(null);
        purchases.SetValue(null, shop);
        try
        {
            StartMiniRun();
            UI_InGame ui = SceneSingleton<UI_InGame>.Instance;
            hero.Die(BattleEntity.DamageSourceType.Gap);
            EngineLoop.Run(0.1f);

            Assert.True(ui.IsResurrectDialogVisible);
            Assert.Null(ui.ResurrectCost);

            // Choosing gems without a price is expected to end the run without throwing.
            ui.AcceptResurrect(false);
            EngineLoop.Run(1f);
            Assert.Equal(1, Count(GameEvent.RunDone));
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            purchases.SetValue(null, saved);
        }
    }

    [Theory]
    [InlineData(GameController.GameMode.Classic, 0)]
    [InlineData(GameController.GameMode.Mission, 3)]
    public void DeathEndsTheRunWithoutOfferOutsideMissionsOrAfterThreeRevives(GameController.GameMode mode, int revivesUsed)
    {
        StartMiniRun();
        // Set after StartMiniRun, which itself sets Mission mode.
        GameController.CurrentGameMode = mode;
        UI_InGame ui = SceneSingleton<UI_InGame>.Instance;
        // Classic mode uses none of these; Mission mode uses up three ad revives before the final
        // death.
        for (int i = 0; i < revivesUsed; i++)
        {
            hero.Die(BattleEntity.DamageSourceType.Gap);
            EngineLoop.Run(0.1f);
            ui.AcceptResurrect(true);
            EngineLoop.Run(0.2f);
        }

        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(1f);

        Assert.False(ui.IsResurrectDialogVisible);
        Assert.Equal(1, Count(GameEvent.RunDone));
        Assert.Equal("MainMenu", Singleton<GameController>.Instance.SceneToLoad);
    }

    // ---- end of the run ----

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, false)]
    [InlineData(2, true)]
    public void MetMissionGoalOrBossKillEndsTheRunOnceInRunningDoneWithTheRunsFigures(int level, bool arenaListens)
    {
        StartMiniRun();
        ic.distanceScoreMultiplier = 1f;
        ic.diamondScoreMultiplier = 1f;
        GameState state = Singleton<GameState>.Instance;
        // Zeroed so this run's figures become the new bests.
        state.BestRunningDistance = 0;
        state.BestScore = 0;
        // Level 1-1-2 counts BuildingKilled events up to 20; 1-1-3 is a boss level.
        state.MissionStatus.InstantiateActiveMission(0, level, LevelDifficulty.Normal);
        if (arenaListens)
        {
            // The arena handler's private listener setup is called through reflection. With it
            // active, MissionCompleted is expected to be 0.
            typeof(ArenaHandler).GetMethod("SetupEventListener", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(state.ArenaOffice, null);
        }
        // 0.5 s of running, plus the 1 s later, gives the run time checked below.
        EngineLoop.Run(0.5f);
        MoveTo(-400f);
        EngineLoop.Step();
        ic.ResourceCollected(IngameCollectables.Diamond, 12);
        // With diamondScoreMultiplier 1, best score 223 is 200 distance plus 3 for enemies plus 20
        // from the 12 diamonds after rounding to tens.
        ic.ResourceCollected(IngameCollectables.Enemy, 3);

        if (level == 2)
        {
            SpawnBoss();
            ic.BossInstance.StartDyingSequence(BattleEntity.DamageSourceType.Gap, hero);
            // Raised as the boss raises it on its death, unless the boss already did.
            if (Count(GameEvent.BossKilled) == 0)
            {
                Singleton<EventController>.Instance.EventOccurred(GameEvent.BossKilled, null);
            }
        }
        else
        {
            for (int i = 0; i < 20; i++)
            {
                // Checked before each kill, so completion may not fire before the twentieth.
                Assert.Equal(0, Count(GameEvent.MissionCompleted));
                Singleton<EventController>.Instance.EventOccurred(GameEvent.BuildingKilled, null);
                EngineLoop.Step();
            }
        }
        EngineLoop.Run(1f);

        var done = (Dictionary<string, int>)events.Single(p => p.Key == GameEvent.RunDone).Value;
        Assert.Equal(200, done["runningDistance"]);
        Assert.Equal(arenaListens ? 0 : 1, Count(GameEvent.MissionCompleted));
        GameController gc = Singleton<GameController>.Instance;
        // A finished run should lead to the main menu with the Go2Balance shortcut.
        Assert.Equal(("MainMenu", GameController.MainMenuShotcut.Go2Balance), (gc.SceneToLoad, GameController.CurrentShotcut));
        // About 1.5 s were run, and the range allows for timing around the end.
        Assert.InRange(gc.LastRunTime, 0.5f, 1.5f);
        Assert.Equal((200, 223), (state.BestRunningDistance, state.BestScore));
    }

    [Fact]
    public void ResultsAreReportedOnceWhenTheHeroDiesAfterTheBoss()
    {
        StartMiniRun();
        GameController.CurrentGameMode = GameController.GameMode.Practice;
        SpawnBoss();
        // The boss is killed both through its dying sequence and through BossKilled before the
        // hero dies.
        ic.BossInstance.StartDyingSequence(BattleEntity.DamageSourceType.Gap, hero);
        ic.BossKilled();
        EngineLoop.Step();
        hero.Die(BattleEntity.DamageSourceType.Gap);
        EngineLoop.Run(3f);

        Assert.True(ic.bossDie);
        // Even with both endings, results are reported only once.
        Assert.Equal(1, Count(GameEvent.RunDone));
        Assert.Equal("MainMenu", Singleton<GameController>.Instance.SceneToLoad);
    }

    [Fact]
    public void AbortEndsInRunningAbortedWithoutResults()
    {
        StartMiniRun();
        // Set beforehand so the check below shows that aborting resets it to None.
        GameController.CurrentShotcut = GameController.MainMenuShotcut.Go2Balance;
        ic.AbortRun();
        EngineLoop.Run(1f);

        Assert.False(hero.gameObject.activeSelf);
        Assert.False(target.gameObject.activeSelf);
        Assert.Equal(1, Count(GameEvent.RunEnded));
        Assert.Equal(0, Count(GameEvent.RunDone));
        Assert.Equal(("MainMenu", GameController.MainMenuShotcut.None), (Singleton<GameController>.Instance.SceneToLoad, GameController.CurrentShotcut));
    }

    [Theory]
    [InlineData(GameController.GameMode.Boss, 2, WorldType.Fixed, true)]
    [InlineData(GameController.GameMode.Mission, 0, WorldType.Fixed, false)]
    [InlineData(GameController.GameMode.Classic, 2, WorldType.Classic, false)]
    public void BeginGameSetsTheRunsWorldLevelAndBoss(GameController.GameMode mode, int level, WorldType world, bool boss)
    {
        PVEHandler pve = Singleton<GameState>.Instance.pveHandler;
        int[] saved = pve.SelectLevel;
        // The third entry is expected to become currentSubLvIndex; the saved array is restored in
        // finally.
        pve.SelectLevel = new[] { 0, 0, level };
        try
        {
            GameController.CurrentGameMode = mode;
            Singleton<GameController>.Instance.BeginGame();

            Assert.Equal((world, 0, level, 0), (GameInitializer.currentWorldType, GameInitializer.currentRegionIndex, GameInitializer.currentSubLvIndex, GameInitializer.currentDiffIndex));
            Assert.Equal(boss, GameInitializer.BossPrefab != null);
            Assert.Equal("Running", Singleton<GameController>.Instance.SceneToLoad);
        }
        finally
        {
            pve.SelectLevel = saved;
        }
    }

    // ---- camera and time ----

    [Fact]
    public void CameraShakeOffsetsStayWithinTheForcesAndReturnToRest()
    {
        EngineLoop.Reset();
        CameraShakeController cam = new GameObject("camera").AddComponent<CameraShakeController>();
        // Rest position (0, 2, -10). The offsets below are measured from it.
        cam.transform.localPosition = new Vector3(0, 2, -10);
        EngineLoop.Step();
        cam.Shake(new Vector3(1, 0.5f, 0), 5f, 1f, new Vector3(4, 4, 0), 10f);

        float maxX = 0, maxY = 0;
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Step();
            maxX = Mathf.Max(maxX, Mathf.Abs(cam.transform.localPosition.x));
            maxY = Mathf.Max(maxY, Mathf.Abs(cam.transform.localPosition.y - 2));
            // Shaking must never move the camera in z.
            Assert.Equal(-10f, cam.transform.localPosition.z);
        }
        // The largest offsets stay within the first vector's x of 1 and y of 0.5.
        Assert.InRange(maxX, 0.3f, 1f);
        Assert.InRange(maxY, 0.1f, 0.5f);

        EngineLoop.Run(1f);
        // After a second, both position and rotation are exactly at rest again.
        Assert.Equal(new Vector3(0, 2, -10), cam.transform.localPosition);
        Assert.Equal(Quaternion.identity, cam.transform.localRotation);
    }

    [Fact]
    public void TimeLayersScaleTheirOwnDeltaAndInterpolateToATarget()
    {
        EngineLoop.Reset();
        TimeController time = TimeController.Instance;
        EngineLoop.Step();
        // Movement runs at half speed. Effects is moved toward 0 over 1 s by the third argument.
        time.setTimeScaleWithLayers(TimeLayer.Movement, 0.5f);
        time.setTimeScaleWithLayers(TimeLayer.Effects, 0f, 1f);
        EngineLoop.Step(0.1f);

        // A 0.1 s step at scale 0.5 gives 0.05.
        Assert.True(Mathf.Abs(time.getDeltaTimeWithLayer(TimeLayer.Movement) - 0.05f) < 1e-5f);
        // Layers not set keep scale 1.
        Assert.Equal(1f, time.getTimeScaleWithLayer(TimeLayer.Game));

        EngineLoop.Run(0.4f, 0.1f);
        // After 0.5 s of the 1 s interpolation, Effects is about halfway from 1 to 0.
        Assert.InRange(time.getTimeScaleWithLayer(TimeLayer.Effects), 0.45f, 0.65f);
        EngineLoop.Run(0.6f, 0.1f);
        // After 1.1 s in total, Effects has reached 0.
        Assert.Equal(0f, time.getTimeScaleWithLayer(TimeLayer.Effects));
    }

    [Fact]
    public void ObjectMovingOppositeItsReferenceTurnsHalfAround()
    {
        EngineLoop.Reset();
        GameObject go = new GameObject("arrow");
        go.AddComponent<FaceTrajectoryScript>();
        // The first step records the starting position at the origin.
        EngineLoop.Step();
        go.transform.position = new Vector3(1, 0, 0);
        EngineLoop.Step();

        // The arrow moved +x, against its reference direction -x, so its rotation must map left
        // onto right, a half turn.
        Assert.True(Vector3.Distance(go.transform.rotation * Vector3.left, Vector3.right) < 1e-4f);
    }

    // ---- scenes ----

    /// <summary>
    /// The run scene as GameInitializer starts it: the ingame controller with its player target,
    /// hero template and helpers, and a world object holding the data provider and the four
    /// generators. Fixed and tutorial levels come from Resources; the endless world from parts made
    /// here (one fixed, random and transition section, each with three difficulties of 20-unit parts
    /// holding two gems).
    /// </summary>
    private void BuildRun(WorldType type, Action beforeStart = null)
    {
        // Clears the loop and both pools, so a run in a loop (as in the level test) starts empty
        // each time.
        EngineLoop.Reset();
        ObjectPool.Release();
        ObjectPool.ReleaseDefaultObjects();
        GameInitializer.currentWorldType = type;
        GameController.CurrentGameMode = GameController.GameMode.Mission;
        new GameObject("sound").AddComponent<GameSoundManager>();
        new GameObject("fade").AddComponent<FadingCanvas>();
        // The prototype for the "gem" placeholders in the parts made below.
        AddPrototype("gem");

        GameObject heroTemplate = new GameObject("hero");
        // The template stays inactive; the hero used by the tests is ic.Player, read after the
        // first step.
        heroTemplate.SetActive(false);
        heroTemplate.AddComponent<BoostablePlayerCharacter>();
        heroTemplate.AddComponent<PlayerController>();
        GameObject icObject = new GameObject("ingame");
        // The controller stays inactive while its fields are filled and is activated once they are
        // all set.
        icObject.SetActive(false);
        ic = icObject.AddComponent<IngameController>();
        ic.defaultPlayerCharacter = heroTemplate.GetComponent<BoostablePlayerCharacter>();
        // speedUpTime 4 here.
        AddHelpers(4f);
        ic.boosters = new GameObject("boosters").AddComponent<BoosterController>();
        icObject.SetActive(true);

        world = new GameObject("world");
        // The world stays inactive while all four generators are wired to the provider and target.
        // GameInitializer later uses the one for the world type.
        world.SetActive(false);
        provider = world.AddComponent<NativeWorldDataProvider>();
        foreach (Type t in new[] { typeof(EndlessWorldGenerator), typeof(FixedWorldGenerator), typeof(ClassicEndlessWorldGenerator), typeof(MatchEndlessWorldGenerator) })
        {
            WorldGenerator g = (WorldGenerator)world.AddComponent(t);
            g.dataProvider = provider;
            g.target = target.transform;
        }
        // One fever part definition serves both fever kinds.
        var fever = new WorldDataProvider.FeverDefinitionPart { theme = MakeTheme("fever"), feverParts = new[] { MakePart("fever_part", 50f, new[] { 10f, 0f }) } };
        provider.feverData = new WorldDataProvider.FeverDefinition { PVEFever = fever, PVPFever = fever };
        var endless = new WorldDataProvider.WorldDefinition
        {
            startingPart = MakePart("start", 30f, new float[0]),
            fixedSections = new List<WorldDataProvider.SectionDefinition> { Section("fixedA") },
            randomSections = new List<WorldDataProvider.SectionDefinition> { Section("randA") },
            transitionSections = new List<WorldDataProvider.SectionDefinition> { Section("transA") },
        };
        // The same endless definition feeds the endless, classic and match generators.
        provider.worldDatas = new[] { endless };
        provider.classicWorldDatas = new[] { endless };
        provider.matchWorldDatas = new[] { endless };
        world.SetActive(true);

        GameObject giObject = new GameObject("initializer");
        giObject.SetActive(false);
        gi = giObject.AddComponent<GameInitializer>();
        gi.ingameController = ic;
        gi.worldGeneratorObject = world;
        // beforeStart runs after every object exists but before the initializer is activated, so
        // listeners and positions set there catch the start of the run.
        if (beforeStart != null)
        {
            beforeStart();
        }
        giObject.SetActive(true);
        // The first step starts the initializer and brings the hero in.
        EngineLoop.Step();
        hero = ic.Player;
    }

    /// <summary>
    /// An ingame controller with a hero at x 0 that follows the player target, started as the
    /// initializer starts it, with the target held still so the tests move it (speed levels 10,
    /// 15, 20).
    /// </summary>
    private void StartMiniRun(float speedUpTime = 20f)
    {
        EngineLoop.Reset();
        GameController.CurrentGameMode = GameController.GameMode.Mission;
        new GameObject("sound").AddComponent<GameSoundManager>();
        new GameObject("fade").AddComponent<FadingCanvas>();
        // Unlike BuildRun, the controller is active from the start and its helpers are added
        // afterwards.
        ic = new GameObject("ingame").AddComponent<IngameController>();
        AddHelpers(speedUpTime);
        GameObject heroObject = new GameObject("hero");
        hero = heroObject.AddComponent<BoostablePlayerCharacter>();
        heroObject.AddComponent<PlayerController>();
        ic.SetPlayerHero(hero);
        // The hero is given to the controller before StartGame.
        ic.StartGame();
        // The target is held still so tests place it with MoveTo instead of letting it run.
        target.Paused = true;
        EngineLoop.Step();
    }

    private void SpawnBoss()
    {
        GameObject bossPrefab = new GameObject("boss");
        bossPrefab.SetActive(false);
        // Spine's skeleton animation component is added beside BossEntity.
        bossPrefab.AddComponent<Spine.Unity.SkeletonAnimation>();
        bossPrefab.AddComponent<BossEntity>();
        // A shared static that SetBoss reads and Dispose restores.
        GameInitializer.BossPrefab = bossPrefab;
        ic.BossSpawnNode = new GameObject("bossSpawn").transform;
        ic.bossBoosters = new GameObject("bossBoosters").AddComponent<BoosterController>();
        ic.SetBoss();
    }

    private void AddHelpers(float speedUpTime)
    {
        ic.playerSpawnNode = new GameObject("spawn").transform;
        // The target field is set here for both scene builders. BuildRun's generator loop reads it
        // after this call.
        target = new GameObject("target").AddComponent<PlayerTarget>();
        ic.playerTarget = target;
        ic.gapFillController = new GameObject("gaps").AddComponent<GapFillController>();
        ic.comboController = new GameObject("combo").AddComponent<ComboController>();
        // Speed levels 10, 15 and 20, starting at index 0.
        ic.speedPerLevel = new[] { 10f, 15f, 20f };
        ic.speedUpTime = speedUpTime;
        ic.onReviveParticles = new ParticleSystem[0];
    }

    /// <summary>
    /// Target and hero move together so distance and proximity checks both see the new x.
    /// </summary>
    private void MoveTo(float x)
    {
        target.transform.position = new Vector3(x, 0, 0);
        hero.transform.position = new Vector3(x, 0, 0);
    }

    private static GameObject AddPrototype(string name)
    {
        GameObject proto = new GameObject(name);
        proto.SetActive(false);
        proto.AddComponent<Collectable>();
        // Registered by name in the spawn list; the Collectable lets ActiveGems count pooled
        // instances.
        SceneSingleton<SpawnObjectList>.Instance.objects.Add(proto);
        return proto;
    }

    /// <summary>An inactive part prefab: a ground collider of the width and "gem" placeholders at the given x.</summary>
    private static WorldPart MakePart(string name, float width, float[] gemX)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        WorldPart part = go.AddComponent<WorldPart>();
        GameObject ground = new GameObject("ground");
        ground.transform.parent = go.transform;
        // The ground collider sets the part's width along x.
        ground.AddComponent<BoxCollider>().size = new Vector3(width, 1, 4);
        foreach (float x in gemX)
        {
            // Placeholders have no components, so ActiveGems counts only pooled instances unless a
            // test adds one.
            GameObject gem = new GameObject("gem");
            gem.transform.parent = go.transform;
            gem.transform.localPosition = new Vector3(x, 1, 0);
        }
        return part;
    }

    private static WorldDataProvider.SectionDefinition Section(string name)
    {
        var sets = new WorldDataProvider.PartSet[3];
        for (int d = 0; d < 3; d++)
        {
            // Names follow section_d{difficulty}{a|b}, for example "randA_d1b", which the endless
            // test splits on '_' and searches for "_d1".
            sets[d] = new WorldDataProvider.PartSet { parts = new[] { MakePart(name + "_d" + d + "a", 20f, new[] { 5f, -5f }), MakePart(name + "_d" + d + "b", 20f, new[] { 5f, -5f }) } };
        }
        return new WorldDataProvider.SectionDefinition { theme = MakeTheme(name), difficulties = sets };
    }

    private static Theme MakeTheme(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<Theme>();
    }

    /// <summary>A trail under parent with nodes "1", "2", ... at the given local positions (null: no node of that number).</summary>
    private static SplineTrailCreator MakeTrail(Transform parent, params Vector3?[] nodes)
    {
        GameObject go = new GameObject("trail");
        go.transform.parent = parent;
        for (int i = 0; i < nodes.Length; i++)
        {
            // A null leaves a gap in the numbering, so (a, b, null, c) creates nodes "1", "2" and
            // "4".
            if (nodes[i] == null)
            {
                continue;
            }
            GameObject node = new GameObject((i + 1).ToString());
            node.transform.parent = go.transform;
            node.transform.localPosition = nodes[i].Value;
        }
        // The component is added after all nodes exist.
        return go.AddComponent<SplineTrailCreator>();
    }

    private static int ActiveGems(WorldPart part)
    {
        // Counts only direct children that are active and carry a Collectable.
        return part.transform.Cast<Transform>().Count(c => c.gameObject.activeSelf && c.GetComponent<Collectable>() != null);
    }

    private static List<Respawnable> Spawned(WorldPart part)
    {
        // Reads the part's private spawnedObjects list through reflection.
        return (List<Respawnable>)typeof(WorldPart).GetField("spawnedObjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(part);
    }
}
