using System.Collections.Generic;

/// <summary>
/// The game's persistent hub: the player's id, the loadout for the next run read from the
/// profile, the current game mode, the shop's one-time offers, the modifiers and consumables in
/// force, and the connection to the server.
/// </summary>
public class GameController : Singleton<GameController>
{
    public enum GameMode
    {
        Mission,
        Boss,
        Compete,
        Classic,
        Match,
        Practice,
        Exercise,
        Tutorial,
    }

    /// <summary>
    /// Where the main menu goes when it opens again: nowhere special, or the balance of the run
    /// just ended.
    /// </summary>
    public enum MainMenuShotcut
    {
        None,
        Go2Balance,
    }

    private const string RunningSceneName = "Running";

    public static GameMode CurrentGameMode;

    public static MainMenuShotcut CurrentShotcut;

    public GameController()
    {
        ModifierController = new ModifierController();
        ConsumableManager = new ConsumableManager();
        ServerHandler = new ServerHandler();
        // One-time shop offers can be bought until the player has bought them; coin gifts need
        // tickets the player does not start with.
        CanBuyCoinsGift = false;
        CanBuyCoinOffer1 = true;
        CanBuyGemDiscount1 = true;
        CanBuyGemDiscount2 = true;
        // The run's tally listens from the start, so no event of a run is missed.
        EventCollectorInGame collector = Singleton<EventCollectorInGame>.Instance;
        // Music and sounds are on until the player turns them off in the settings.
        MusicEnable = true;
        SFXEnable = true;
        // The social networks and the push notifications of the device, registered as the game
        // starts: WeChat, and the platforms' sign-in networks (stand-ins here).
        SocialController = new SocialController();
        WeChatHandler weChat = SceneSingleton<WeChatHandler>.Instance;
        SocialController.AddProvider(weChat);
        if (weChat.IsSupported())
        {
            weChat.Initialize();
        }
        foreach (SocialUserInformation.SocialNetworkIdentifier network in new[] { SocialUserInformation.SocialNetworkIdentifier.GOOGLEPLAY, SocialUserInformation.SocialNetworkIdentifier.GAMECENTER })
        {
            SignInNetworkStandIn platform = new SignInNetworkStandIn(network);
            SocialController.AddProvider(platform);
            SocialController.AddLeaderboardProvider(platform);
            SocialController.AddAchievementProviders(platform);
        }
        NotificationHandler = SceneSingleton<NotificationHandler_Dummy>.Instance;
    }

    /// <summary>
    /// The player's id on the game's server.
    /// </summary>
    public int UserID { get; set; }

    public ModifierController ModifierController { get; private set; }

    public ConsumableManager ConsumableManager { get; private set; }

    public ServerHandler ServerHandler { get; private set; }

    public SocialController SocialController { get; private set; }

    public NotificationHandler NotificationHandler { get; private set; }

    /// <summary>
    /// The settings' switches for music and for sound effects.
    /// </summary>
    public bool MusicEnable { get; set; }

    public bool SFXEnable { get; set; }

    /// <summary>
    /// The WeChat id the player's account is bound to; null until bound.
    /// </summary>
    public string WeChatId { get; private set; }

    public void SetWeChatId(string weChatId)
    {
        WeChatId = weChatId;
    }

    public bool CanBuyCoinsGift { get; set; }

    public bool CanBuyCoinOffer1 { get; set; }

    public bool CanBuyGemDiscount1 { get; set; }

    public bool CanBuyGemDiscount2 { get; set; }

    /// <summary>
    /// Ids of the cards just won and not looked at yet; a card face shows them with a NEW tag.
    /// </summary>
    public List<string> NewCards { get; private set; } = new List<string>();

    /// <summary>
    /// Seconds the last run lasted.
    /// </summary>
    public float LastRunTime { get; private set; }

    /// <summary>
    /// The scene the game has been sent to and that is to be loaded next; null until then.
    /// </summary>
    public string SceneToLoad { get; private set; }

    /// <summary>
    /// The profile's selected character.
    /// </summary>
    public CharacterDefinition SelectedCharacter
    {
        get { return CharacterDefinitions.GetCharacterDefinition(Singleton<GameState>.Instance.CurrentCharacter); }
    }

    /// <summary>
    /// The definitions of the profile's boss cards, as a new list: changing the selection while
    /// going through it is safe. Ids without a definition are left out.
    /// </summary>
    public List<CardDefinition> SelectedBossCards
    {
        get { return ToDefinitions(Singleton<GameState>.Instance.CurrentBossCards); }
    }

    /// <summary>
    /// Sends the game to the running scene. readyToLoad is false when the scene must wait for the
    /// loading screen to be released (Loading.IsReadyToLoadScene), true when it may load at once.
    /// </summary>
    public void GoToRunningScene(bool readyToLoad)
    {
        GameInitializer.BossPrefab = FindBossPrefab();
        SceneToLoad = RunningSceneName;
        if (SceneSingletonRequireExisting<Loading>.DoesInstanceExist)
        {
            SceneSingletonRequireExisting<Loading>.Instance.IsReadyToLoadScene = readyToLoad;
        }
        Logger.Log("going to the " + RunningSceneName + " scene (" + CurrentGameMode + ")");
    }

    private const string MainMenuSceneName = "MainMenu";

    /// <summary>
    /// Multipliers of the run's score and coins, reset by each run.
    /// </summary>
    public float scoreExtra = 1.0f;
    public float coinExtra = 1.0f;

    /// <summary>
    /// Set while the application is suspended (in the background).
    /// </summary>
    public bool IsSuspended { get; private set; }

    /// <summary>
    /// The definitions of the profile's run cards, as a new list.
    /// </summary>
    public List<CardDefinition> SelectedCards
    {
        get { return ToDefinitions(Singleton<GameState>.Instance.CurrentCards); }
    }

    /// <summary>
    /// The cards of the boss the hero runs against, with their levels: the arena opponent's, or the
    /// boss level's. Empty for a run without a boss; cards without a definition are left out.
    /// </summary>
    public IEnumerable<Pair<CardDefinition, int>> OpponentBossCards
    {
        get
        {
            List<Pair<CardDefinition, int>> cards = new List<Pair<CardDefinition, int>>();
            if (IsArenaRun())
            {
                RankingPlayerInfo opponent = Singleton<GameState>.Instance.ArenaOffice.CurrentOpponent;
                if (opponent != null)
                {
                    foreach (KeyValuePair<string, int> card in opponent.bossCards)
                    {
                        AddCard(cards, card.Key, card.Value);
                    }
                }
            }
            else
            {
                LevelBossData boss = CurrentLevelBoss();
                if (boss != null && boss.卡牌 != null)
                {
                    foreach (BattleFlowManager.IDandLV card in boss.卡牌)
                    {
                        AddCard(cards, card.ID, card.LV);
                    }
                }
            }
            return cards;
        }
    }

    /// <summary>
    /// The starting health of the boss the hero runs against: the arena opponent's boss at its level
    /// in the bosses table, or the boss level's own. 0 for a run without a boss.
    /// </summary>
    public int OpponentBossHealth
    {
        get
        {
            if (!IsArenaRun())
            {
                LevelBossData boss = CurrentLevelBoss();
                return boss != null ? boss.血量 : 0;
            }
            RankingPlayerInfo opponent = Singleton<GameState>.Instance.ArenaOffice.CurrentOpponent;
            return opponent != null && !string.IsNullOrEmpty(opponent.bossId) ? GameDatas.bosses.GetBossStartHealth(opponent.bossId, opponent.bossLevel) : 0;
        }
    }

    /// <summary>
    /// Starts the run chosen on the checkpoint screen: the selected level (pveHandler.SelectLevel:
    /// [0] difficulty, [1] map, [2] level) and the world of the current game mode. An arena match
    /// starts through the arena, which starts the run once the server accepts it.
    /// </summary>
    public void BeginGame()
    {
        if (CurrentGameMode == GameMode.Compete)
        {
            Singleton<GameState>.Instance.ArenaOffice.RequestStart();
            return;
        }
        int[] selected = Singleton<GameState>.Instance.pveHandler.SelectLevel;
        GameInitializer.currentDiffIndex = selected[0];
        GameInitializer.currentRegionIndex = selected[1];
        GameInitializer.currentSubLvIndex = selected[2];
        GameInitializer.currentWorldType = WorldTypeForMode(CurrentGameMode);
        GoToRunningScene(true);
    }

    /// <summary>
    /// The run's end with its figures: the time is kept, the profile's best distance and score are
    /// raised, an arena match is reported to the server (a practice one ends locally), the run is
    /// announced over (RunEnded), and the game goes back to the main menu to show the result.
    /// </summary>
    public void RunningDone(int destruction, int diamonds, int distance, int lolipops, float runTime, int score)
    {
        LastRunTime = runTime;

        GameState state = Singleton<GameState>.Instance;
        if (distance > state.BestRunningDistance)
        {
            state.BestRunningDistance = distance;
        }
        if (score > state.BestScore)
        {
            state.BestScore = score;
        }

        if (CurrentGameMode == GameMode.Compete)
        {
            state.ArenaOffice.RequestEnd(distance, destruction, diamonds, lolipops, scoreExtra, coinExtra, score);
        }
        else if (CurrentGameMode == GameMode.Practice)
        {
            state.ArenaOffice.LocalEnd();
        }

        Singleton<EventController>.Instance.EventOccurred(GameEvent.RunEnded, null);
        CurrentShotcut = MainMenuShotcut.Go2Balance;
        SceneToLoad = MainMenuSceneName;
    }

    /// <summary>
    /// The player quit the run: its time is kept, an arena match counts as given up (a practice one
    /// ends locally), the run is announced over (RunEnded), and the game goes back to the main menu.
    /// </summary>
    public void RunningAborted()
    {
        LastRunTime = SceneSingletonRequireExisting<IngameController>.Instance.runTimer.RunTime;
        if (CurrentGameMode == GameMode.Compete)
        {
            Singleton<GameState>.Instance.ArenaOffice.RequestEnd(0, 0, 0, 0, scoreExtra, coinExtra, 0, true);
        }
        else if (CurrentGameMode == GameMode.Practice)
        {
            Singleton<GameState>.Instance.ArenaOffice.LocalEnd();
        }

        Singleton<EventController>.Instance.EventOccurred(GameEvent.RunEnded, null);
        CurrentShotcut = MainMenuShotcut.None;
        SceneToLoad = MainMenuSceneName;
    }

    public void GameSuspended()
    {
        IsSuspended = true;
    }

    public void GameResumed()
    {
        IsSuspended = false;
    }

    private static WorldType WorldTypeForMode(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Classic:
                return WorldType.Classic;
            case GameMode.Match:
                return WorldType.Match;
            case GameMode.Compete:
            case GameMode.Practice:
                return WorldType.Endless;
            case GameMode.Exercise:
            case GameMode.Tutorial:
                return WorldType.Tutorial;
            default:
                return WorldType.Fixed;
        }
    }

    private static bool IsArenaRun()
    {
        return CurrentGameMode == GameMode.Compete || CurrentGameMode == GameMode.Practice;
    }

    /// <summary>
    /// The boss of the selected level, when it is a level of a fixed world with a boss.
    /// </summary>
    private static LevelBossData CurrentLevelBoss()
    {
        if (GameInitializer.currentWorldType != WorldType.Fixed)
        {
            return null;
        }
        return GameDatas.levels.GetBossData(GameInitializer.currentDiffIndex, GameInitializer.currentRegionIndex, GameInitializer.currentSubLvIndex);
    }

    /// <summary>
    /// The prefab of the boss the run is against (the arena opponent's or the boss level's), or null.
    /// </summary>
    private static UnityEngine.GameObject FindBossPrefab()
    {
        string bossId = null;
        if (IsArenaRun())
        {
            RankingPlayerInfo opponent = Singleton<GameState>.Instance.ArenaOffice.CurrentOpponent;
            bossId = opponent != null ? opponent.bossId : null;
        }
        else
        {
            LevelBossData boss = CurrentLevelBoss();
            bossId = boss != null ? boss.BossId : null;
        }

        if (string.IsNullOrEmpty(bossId))
        {
            return null;
        }
        BossEntity entity = GameDatas.bosses.GetBossEntity(bossId);
        return entity != null ? entity.gameObject : null;
    }

    private static void AddCard(List<Pair<CardDefinition, int>> cards, string id, int level)
    {
        CardDefinition definition = CardDefinitions.GetDefinitionForCardId(id);
        if (definition != null)
        {
            cards.Add(Pair.Of(definition, level));
        }
    }

    private static List<CardDefinition> ToDefinitions(List<string> cardIds)
    {
        List<CardDefinition> definitions = new List<CardDefinition>();
        foreach (string id in cardIds)
        {
            CardDefinition definition = CardDefinitions.GetDefinitionForCardId(id);
            if (definition != null)
            {
                definitions.Add(definition);
            }
        }
        return definitions;
    }
}
