/*
 * Runs the client side of PvP arena matches. It sends requests to the game server's pvp endpoints
 * and parses the JSON replies into the ranking and record types. It also keeps the player's rank,
 * the chosen opponent, the nearby and top players and the match history for other code to read. A
 * server match goes ChooseOpponent, then RequestStart, which checks hearts, stores the server's
 * timestamp and starts the endless run with a boss-kill listener; RequestEnd then removes the
 * listener, reports the run and builds LastPVPResult. LocalStart and LocalEnd do the listener and
 * scene steps without the server, and request callbacks run when the server answers, writing to
 * this object's shared state.
 */
using Monsu;
using Monsu.JSON;
using System;
using System.Collections.Generic;

public class ArenaHandler
{
    /// <summary>
    /// Analytics record for a server-started match, created in RequestStart once the server
    /// accepts, then filled and sent in RequestEnd.
    /// </summary>
    private Monsu.Analytics.Event.PVPLevelEvent currentPVPEvent;

    /// <summary>
    /// Longest run that still counts as a win: 20 minutes, which is 1200 seconds. RequestEnd
    /// compares the run time in seconds against it.
    /// </summary>
    private TimeSpan MaxPVPTime;

    /// <summary>
    /// Filled by ChooseOpponent or by an "opponent" object in a server reply. RequestStart and
    /// RequestEnd read its rank and user id, so it must be set before either runs.
    /// </summary>
    public RankingPlayerInfo CurrentOpponent
    {
        get;
        private set;
    }

    /// <summary>
    /// LoadPvPinfo sets this to the list entry whose user id matches the local player, so it is the
    /// same object held in NearbyPlayers rather than a copy.
    /// </summary>
    public RankingInfo CurrentPlayerRank
    {
        get;
        private set;
    }

    /// <summary>
    /// Built only when the end-of-match request succeeds, and stays null until the first such
    /// reply.
    /// </summary>
    public PVPRecord LastPVPResult
    {
        get;
        private set;
    }

    public List<RankingInfo> TopPlayers
    {
        get;
        private set;
    }

    public List<RankingPlayerInfo> NearbyPlayers
    {
        get;
        private set;
    }

    public List<PVPRecord> PvPRecords
    {
        get;
        private set;
    }

    /// <summary>
    /// SetupEventListener clears this at match start and BossKilledEvent sets it. RequestEnd needs
    /// it true to report a win.
    /// </summary>
    public bool PvPBossKilled
    {
        get;
        private set;
    }

    /// <summary>
    /// Value of the "timeStamp" key from the start reply, sent back unchanged in the end request.
    /// </summary>
    private string CurrentTimeStamp
    {
        get;
        set;
    }

    public int CurrentRefreshCount
    {
        get;
        set;
    }

    public ArenaHandler()
    {
        this.MaxPVPTime = new TimeSpan(0, 20, 0);
        this.CurrentPlayerRank = new RankingInfo();
        this.CurrentOpponent = null;
        this.LastPVPResult = null;
        this.TopPlayers = new List<RankingInfo>();
        this.NearbyPlayers = new List<RankingPlayerInfo>();
        this.PvPRecords = new List<PVPRecord>();
    }

    private void BeginGame()
    {
        GameInitializer.currentWorldType = WorldType.Endless;
        Singleton<GameController>.Instance.GoToRunningScene(true);
    }

    /// <summary>
    /// Maps failure codes to prompts. Code 1 (not enough hearts, from RequestStart) opens the
    /// purchase view instead of a prompt. Code 2 is the server's "lock failed" and 3 its "rank
    /// changed". Code 4, or any other value, falls through to the generic error text.
    /// </summary>
    private void BeginGame_Fail(int errorCode)
    {
        if (errorCode == 1)
        {
            SceneSingleton<UIManage>.Instance.OpenStrengthBuyView();
            return;
        }
        if (errorCode == 2)
        {
            string lockFailedMessage = Translatable.GetTranslation("PromptBox.Content.PVP_LockFailed", false);
            string okText = Translatable.GetTranslation("UI.Common.OK", false);
            SceneSingleton<UIManage>.Instance.promptBoxScript.Show(string.Empty, lockFailedMessage, okText, null);
            return;
        }
        // Any code other than 1, 2 and 3 ends up here, including the 4 that RequestStart passes
        // when the response check fails.
        if (errorCode != 3)
        {
            string otherErrorMessage = Translatable.GetTranslation("PromptBox.Content.PVP_OtherError", false);
            string otherErrorOkText = Translatable.GetTranslation("UI.Common.OK", false);
            SceneSingleton<UIManage>.Instance.promptBoxScript.Show(string.Empty, otherErrorMessage, otherErrorOkText, null);
            return;
        }
        string rankChangedMessage = Translatable.GetTranslation("PromptBox.Content.PVP_RankChanged", false);
        string rankChangedOkText = Translatable.GetTranslation("UI.Common.OK", false);
        SceneSingleton<UIManage>.Instance.promptBoxScript.Show(string.Empty, rankChangedMessage, rankChangedOkText, null);
    }

    /// <summary>
    /// Subscribed by SetupEventListener and receives every game event, so it filters for
    /// BossKilled. It records the kill for RequestEnd and passes it on to the in-game controller
    /// when one exists.
    /// </summary>
    protected void BossKilledEvent(GameEvent e, object o)
    {
        if (e == GameEvent.BossKilled)
        {
            this.PvPBossKilled = true;
            if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
            {
                SceneSingletonRequireExisting<IngameController>.Instance.BossKilled();
            }
        }
    }

    /// <summary>
    /// Stores a deep copy with a fresh RankingInfo and card dictionary, so later edits to the entry
    /// passed in do not change the chosen opponent. The argument must be non-null because the copy
    /// constructor reads its fields.
    /// </summary>
    public void ChooseOpponent(RankingPlayerInfo choosenOpponentInfo)
    {
        this.CurrentOpponent = new RankingPlayerInfo(choosenOpponentInfo);
    }

    /// <summary>
    /// Shared parser for the pvp, match, start and end replies. It replaces NearbyPlayers with the
    /// "list" array, picks out the local player's rank from it, and replaces CurrentOpponent when
    /// an "opponent" object is present. Either key may be absent, and then that state keeps its old
    /// value.
    /// </summary>
    protected void LoadPvPinfo(JSONObject json)
    {
        if (json.ContainsKey("list"))
        {
            JSONArray array = json.GetArray("list");
            // If the "list" key yields no array, the method returns here, so any "opponent" in the
            // same reply is not read.
            if (array == null)
            {
                return;
            }
            // Cleared only after the array is known to exist, so a reply without a usable list
            // keeps the previous players.
            this.NearbyPlayers.Clear();
            for (int i = 0; i < array.Length; i++)
            {
                JSONObject obj = array[i].Obj;
                RankingPlayerInfo rankingPlayerInfo = this.LoadOpponentsInfo(obj);
                // If no entry matches the local user id, CurrentPlayerRank keeps its earlier
                // value.
                if (rankingPlayerInfo.rankInfo.userID == Singleton<GameController>.Instance.UserID)
                {
                    this.CurrentPlayerRank = rankingPlayerInfo.rankInfo;
                }
                this.NearbyPlayers.Add(rankingPlayerInfo);
            }
            // RankingPlayerInfo.CompareTo orders by rank ascending, so lower rank numbers come
            // first.
            this.NearbyPlayers.Sort();
        }
        if (json.ContainsKey("opponent"))
        {
            this.CurrentOpponent = this.LoadOpponentsInfo(json.GetObject("opponent"));
        }
    }

    /// <summary>
    /// Turns one player object into a RankingPlayerInfo, or returns null for a null object.
    /// "country" is optional and stays empty when missing. "boss" and "cards" are comma and
    /// semicolon encoded strings parsed below.
    /// </summary>
    public RankingPlayerInfo LoadOpponentsInfo(JSONObject opponentObj)
    {
        if (UtilityFunctions.IsNull<JSONObject>(opponentObj))
        {
            return null;
        }
        RankingPlayerInfo rankingPlayerInfo = new RankingPlayerInfo();
        rankingPlayerInfo.rankInfo.userID = (int)opponentObj.GetNumber("userId");
        rankingPlayerInfo.rankInfo.name = opponentObj.GetString("name");
        rankingPlayerInfo.rankInfo.avatar = opponentObj.GetString("avatar");
        rankingPlayerInfo.rankInfo.rank = (int)opponentObj.GetNumber("rank");
        if (opponentObj.ContainsKey("country"))
        {
            rankingPlayerInfo.rankInfo.country = opponentObj.GetString("country");
        }
        // Boss is "id,level". For "x,5", bossId is "x" and bossLevel is 5. For "x,y", bossId is
        // "x" and bossLevel stays 0. A string without exactly one comma leaves both at their
        // defaults.
        string bossData = opponentObj.GetString("boss");
        if (!string.IsNullOrEmpty(bossData))
        {
            string[] bossParts = bossData.Split(new char[] { ',' });
            if (bossParts.Length == 2)
            {
                rankingPlayerInfo.bossId = bossParts[0];
                int bossLevel = 0;
                if (int.TryParse(bossParts[1], out bossLevel))
                {
                    rankingPlayerInfo.bossLevel = bossLevel;
                }
            }
        }
        // Cards are "id,level" pairs joined by semicolons: "a,2;b,3" gives {a: 2, b: 3}. An entry
        // with the wrong comma count or a non-numeric level is skipped, and a repeated id keeps
        // the last level.
        string cardsData = opponentObj.GetString("cards");
        if (!string.IsNullOrEmpty(cardsData))
        {
            string[] cardEntries = cardsData.Split(new char[] { ';' });
            for (int i = 0; i < cardEntries.Length; i++)
            {
                string[] cardParts = cardEntries[i].Split(new char[] { ',' });
                int cardLevel = 0;
                if (cardParts.Length == 2 && int.TryParse(cardParts[1], out cardLevel))
                {
                    rankingPlayerInfo.bossCards[cardParts[0]] = cardLevel;
                }
            }
        }
        return rankingPlayerInfo;
    }

    /// <summary>
    /// Ends a match started by LocalStart by detaching the boss-kill listener. Nothing is sent to
    /// the server.
    /// </summary>
    public void LocalEnd()
    {
        Singleton<EventController>.Instance.EventListeners -= new EventController.ReceivedEvent(this.BossKilledEvent);
    }

    /// <summary>
    /// Starts a run without a server request: it resets the boss-kill flag, attaches the listener
    /// and switches to the running scene.
    /// </summary>
    public void LocalStart()
    {
        this.SetupEventListener();
        this.BeginGame();
    }

    /// <summary>
    /// Reports a finished or abandoned server match, where exit means the player quit. The listener
    /// is removed first so boss kills after this point cannot change the outcome. CurrentOpponent
    /// and the timestamp and analytics event from RequestStart must all be present.
    /// </summary>
    public void RequestEnd(int distance, int destruction, int diamonds, int lolipops, float scoreExtra, float coinExtra, int finalScore, bool exit = false)
    {
        Singleton<EventController>.Instance.EventListeners -= new EventController.ReceivedEvent(this.BossKilledEvent);
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>();
        pairs.Add(Pair.Of<string, JSONValue>("distance", new JSONValue(distance)));
        pairs.Add(Pair.Of<string, JSONValue>("destruction", new JSONValue(destruction)));
        pairs.Add(Pair.Of<string, JSONValue>("baseDiamonds", new JSONValue(diamonds)));
        pairs.Add(Pair.Of<string, JSONValue>("lolipops", new JSONValue(lolipops)));
        pairs.Add(Pair.Of<string, JSONValue>("scoreExtra", new JSONValue(scoreExtra)));
        pairs.Add(Pair.Of<string, JSONValue>("coinExtra", new JSONValue(coinExtra)));
        // The result is -1 when exit is true, 1 when the boss died and the run took under 1200
        // seconds, and 0 otherwise. A boss kill with a 1250-second run sends 0, and exit sends -1
        // even after a kill.
        int result = 0;
        float lastRunTime = Singleton<GameController>.Instance.LastRunTime;
        if (exit)
        {
            result = -1;
        }
        else if (this.PvPBossKilled && lastRunTime < this.MaxPVPTime.TotalSeconds)
        {
            result = 1;
        }
        pairs.Add(Pair.Of<string, JSONValue>("result", new JSONValue(result)));
        pairs.Add(Pair.Of<string, JSONValue>("srcRank", new JSONValue(this.CurrentPlayerRank.rank)));
        pairs.Add(Pair.Of<string, JSONValue>("dstRank", new JSONValue(this.CurrentOpponent.rankInfo.rank)));
        pairs.Add(Pair.Of<string, JSONValue>("opponentId", new JSONValue(this.CurrentOpponent.rankInfo.userID)));
        pairs.Add(Pair.Of<string, JSONValue>("timeStamp", new JSONValue(this.CurrentTimeStamp)));
        // "fever" is sent only when a fever controller exists in the scene.
        if (SceneSingleton<FeverController>.DoesInstanceExist)
        {
            pairs.Add(Pair.Of<string, JSONValue>("fever", new JSONValue(SceneSingleton<FeverController>.Instance.IntoFeverCount)));
        }
        EventCollectorInGame eventCollectorInGame = Singleton<EventCollectorInGame>.Instance;
        // Card effects and buffs are sent only when at least one was recorded. Buff keys are the
        // GameEvent names.
        if (eventCollectorInGame.GetCardCount() > 0)
        {
            JSONObject cardEffects = new JSONObject();
            foreach (KeyValuePair<string, int> cardActived in eventCollectorInGame.GetCardActived())
            {
                cardEffects.Add(cardActived.Key, cardActived.Value);
            }
            pairs.Add(Pair.Of<string, JSONValue>("cardEffect", new JSONValue(cardEffects)));
        }
        if (eventCollectorInGame.GetBuffCount() > 0)
        {
            JSONObject buffs = new JSONObject();
            foreach (KeyValuePair<GameEvent, int> collectedBuff in eventCollectorInGame.GetCollectedBuff())
            {
                buffs.Add(collectedBuff.Key.ToString(), collectedBuff.Value);
            }
            pairs.Add(Pair.Of<string, JSONValue>("buff", new JSONValue(buffs)));
        }
        pairs.Add(Pair.Of<string, JSONValue>("stompableKilled", new JSONValue(eventCollectorInGame.GetStompableKilledCount())));
        pairs.Add(Pair.Of<string, JSONValue>("diamonds", new JSONValue(eventCollectorInGame.GetDiamondsCollectCount())));
        pairs.Add(Pair.Of<string, JSONValue>("buildingBroken", new JSONValue(eventCollectorInGame.GetBuildingDestroyedCount())));
        GenericRequest genericRequest = new GenericRequest("pvp/level/end", pairs);
        // The analytics event exists only after a successful RequestStart; a LocalStart match ends
        // through LocalEnd instead.
        this.currentPVPEvent.SetInfo(finalScore, distance, lastRunTime);
        this.currentPVPEvent.SetResultAndSend(result);
        // Runs when the server answers. The analytics above were already sent, whatever the reply.
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            if (NetworkRequestHandler.CheckResponseThenLoadGameState(json, true))
            {
                GameController.CurrentShotcut = GameController.MainMenuShotcut.Go2Balance;
                this.LastPVPResult = new PVPRecord();
                if (json.ContainsKey("coinDelta"))
                {
                    this.LastPVPResult.coinDelta = (int)json.GetNumber("coinDelta");
                }
                if (json.ContainsKey("pointDelta"))
                {
                    this.LastPVPResult.pointDelta = (int)json.GetNumber("pointDelta");
                }
                if (json.ContainsKey("rankDelta"))
                {
                    this.LastPVPResult.rankDelta = (int)json.GetNumber("rankDelta");
                }
                if (json.ContainsKey("lolipopDelta"))
                {
                    this.LastPVPResult.lolipopDelta = (int)json.GetNumber("lolipopDelta");
                }
                this.LastPVPResult.win = result == 1;
                this.LastPVPResult.opponentName = this.CurrentOpponent.rankInfo.name;
                this.LastPVPResult.opponentAvatar = this.CurrentOpponent.rankInfo.avatar;
                this.LastPVPResult.usedTime = TimeSpan.FromSeconds(lastRunTime);
                this.LoadPvPinfo(json);
            }
            // Set on both success and failure, so the loading screen moves on either way.
            SceneSingletonRequireExisting<Loading>.Instance.IsReadyToLoadScene = true;
        }, true);
    }

    /// <summary>
    /// Asks the server for an opponent. Unlike RequestPVPInfos, it parses the reply even when the
    /// response check fails, then passes the check result to the callback.
    /// </summary>
    public void RequestMatchOpponent(Action<bool> callback)
    {
        GenericRequest genericRequest = new GenericRequest("pvp/match", null);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            bool success = NetworkRequestHandler.CheckResponseThenLoadGameState(json, true);
            this.LoadPvPinfo(json);
            callback(success);
        }, false);
    }

    /// <summary>
    /// Fetches the arena state and parses it only on success. The callback always runs with the
    /// check result.
    /// </summary>
    public void RequestPVPInfos(Action<bool> callback)
    {
        GenericRequest genericRequest = new GenericRequest("pvp", null);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            bool success = NetworkRequestHandler.CheckResponseThenLoadGameState(json, true);
            if (success)
            {
                this.LoadPvPinfo(json);
            }
            callback(success);
        }, true);
    }

    /// <summary>
    /// Rebuilds TopPlayers only when the reply succeeds and holds "tops"; otherwise the previous
    /// list stays. Here "country" is read without a presence check.
    /// </summary>
    public void RequestRanking(Action<bool> callback)
    {
        GenericRequest genericRequest = new GenericRequest("pvp/top", null);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            bool success = NetworkRequestHandler.CheckResponseThenLoadGameState(json, true);
            if (success && json.ContainsKey("tops"))
            {
                this.TopPlayers.Clear();
                JSONArray array = json.GetArray("tops");
                for (int i = 0; i < array.Length; i++)
                {
                    JSONObject obj = array[i].Obj;
                    RankingInfo rankingInfo = new RankingInfo()
                    {
                        rank = (int)obj.GetNumber("rank"),
                        userID = (int)obj.GetNumber("userId"),
                        name = obj.GetString("name"),
                        avatar = obj.GetString("avatar"),
                        country = obj.GetString("country")
                    };
                    this.TopPlayers.Add(rankingInfo);
                }
                this.TopPlayers.Sort();
            }
            callback(success);
        }, false);
    }

    /// <summary>
    /// Fetches one player's boss details by user id. The result wraps the given info object itself,
    /// not a copy. On failure it carries no boss data, and its bossId stays null because that
    /// constructor does not set it.
    /// </summary>
    public void RequestRankingPlayerInfo(RankingInfo info, Action<bool, RankingPlayerInfo> callback)
    {
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("userId", new JSONValue(info.userID))
        };
        GenericRequest genericRequest = new GenericRequest("pvp/detail", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            // Uses CheckResponse, not the CheckResponseThenLoadGameState used by most requests
            // here.
            bool success = NetworkRequestHandler.CheckResponse(json, true);
            RankingPlayerInfo rankingPlayerInfo = new RankingPlayerInfo(info);
            if (success)
            {
                // Same boss and card string formats as LoadOpponentsInfo, read from the top level
                // of the reply.
                string bossData = json.GetString("boss");
                if (!string.IsNullOrEmpty(bossData))
                {
                    string[] bossParts = bossData.Split(new char[] { ',' });
                    if (bossParts.Length == 2)
                    {
                        rankingPlayerInfo.bossId = bossParts[0];
                        int bossLevel = 0;
                        if (int.TryParse(bossParts[1], out bossLevel))
                        {
                            rankingPlayerInfo.bossLevel = bossLevel;
                        }
                    }
                }
                string cardsData = json.GetString("cards");
                if (!string.IsNullOrEmpty(cardsData))
                {
                    string[] cardEntries = cardsData.Split(new char[] { ';' });
                    for (int i = 0; i < cardEntries.Length; i++)
                    {
                        string[] cardParts = cardEntries[i].Split(new char[] { ',' });
                        int cardLevel = 0;
                        if (cardParts.Length == 2 && int.TryParse(cardParts[1], out cardLevel))
                        {
                            rankingPlayerInfo.bossCards[cardParts[0]] = cardLevel;
                        }
                    }
                }
            }
            callback(success, rankingPlayerInfo);
        }, true);
    }

    /// <summary>
    /// On success PvPRecords is replaced by a new list rather than cleared, so a reference taken
    /// earlier still holds the old records.
    /// </summary>
    public void RequestRecords(Action<bool> callback)
    {
        GenericRequest genericRequest = new GenericRequest("pvp/log", null);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            JSONArray array;
            bool success = NetworkRequestHandler.CheckResponse(json, true);
            if (success)
            {
                this.PvPRecords = new List<PVPRecord>();
                array = json.GetArray("logs");
                for (int i = 0; i < array.Length; i++)
                {
                    JSONObject obj = array[i].Obj;
                    PVPRecord record = new PVPRecord(obj);
                    this.PvPRecords.Add(record);
                }
            }
            callback(success);
        }, true);
    }

    /// <summary>
    /// Starts a server match against CurrentOpponent, which must already be set. A heart shortage
    /// is caught locally and opens the purchase view without sending a request. Each active
    /// consumable is sent as a {type, amount 1} object.
    /// </summary>
    public void RequestStart()
    {
        if (!Singleton<GameState>.Instance.GameTickets.CanAfford(GameDatas.configs.HeartCost_PVP))
        {
            this.BeginGame_Fail(1);
            return;
        }
        List<Pair<string, JSONValue>> pairs = new List<Pair<string, JSONValue>>();
        pairs.Add(Pair.Of<string, JSONValue>("srcRank", new JSONValue(this.CurrentPlayerRank.rank)));
        pairs.Add(Pair.Of<string, JSONValue>("dstRank", new JSONValue(this.CurrentOpponent.rankInfo.rank)));
        pairs.Add(Pair.Of<string, JSONValue>("opponentId", new JSONValue(this.CurrentOpponent.rankInfo.userID)));
        // "usedConsumables" is sent only when at least one consumable is active.
        if (Singleton<GameController>.Instance.ConsumableManager.GetActiveConsumablesAmount() > 0)
        {
            JSONArray usedConsumables = new JSONArray();
            foreach (ConsumableType activeConsumable in Singleton<GameController>.Instance.ConsumableManager.GetAllActiveConsumables())
            {
                JSONObject consumable = new JSONObject();
                consumable.Add("type", activeConsumable.ToString());
                consumable.Add("amount", 1d);
                usedConsumables.Add(consumable);
            }
            pairs.Add(Pair.Of<string, JSONValue>("usedConsumables", new JSONValue(usedConsumables)));
        }
        GenericRequest genericRequest = new GenericRequest("pvp/level/start", pairs);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(genericRequest, (JSONObject json) => {
            bool success = NetworkRequestHandler.CheckResponseThenLoadGameState(json, true);
            if (success)
            {
                // Parsed before the error check, so a refused start still updates the nearby list,
                // ranks and opponent.
                this.LoadPvPinfo(json);
                if (json.ContainsKey("timeStamp"))
                {
                    this.CurrentTimeStamp = json.GetString("timeStamp");
                }
                // Only "lock failed" and "rank changed" stop the start. Any other errorMsg text
                // still lets the match begin.
                if (json.ContainsKey("errorMsg"))
                {
                    string errorMsg = json.GetString("errorMsg");
                    if (errorMsg == "lock failed")
                    {
                        this.BeginGame_Fail(2);
                        return;
                    }
                    if (errorMsg == "rank changed")
                    {
                        this.BeginGame_Fail(3);
                        return;
                    }
                }
                // Created after LoadPvPinfo, so it records the rank and opponent as refreshed by
                // this reply.
                this.currentPVPEvent = new Monsu.Analytics.Event.PVPLevelEvent(this.CurrentPlayerRank, this.CurrentOpponent, false);
                this.SetupEventListener();
                this.BeginGame();
                return;
            }
            // The response check failed, so code 4 shows the generic PvP error.
            this.BeginGame_Fail(4);
        }, true);
    }

    /// <summary>
    /// Removing before adding keeps at most one registration of BossKilledEvent, so repeated starts
    /// do not double-fire it. The flag is reset for the new run.
    /// </summary>
    private void SetupEventListener()
    {
        Singleton<EventController>.Instance.EventListeners -= new EventController.ReceivedEvent(this.BossKilledEvent);
        Singleton<EventController>.Instance.EventListeners += new EventController.ReceivedEvent(this.BossKilledEvent);
        this.PvPBossKilled = false;
    }
}
