/*
 * Tests for the menu screens. Each test first builds the UI objects a screen needs through the
 * builders near the end, such as Hub, BuildReady and BuildMap. It loads profile or goal JSON into
 * a fresh GameState and, where a request is expected, sets a reply with Answers. It then calls the
 * screen's methods or button callbacks and advances EngineLoop with Step or Run, so coroutines,
 * deferred destroys and server replies take effect. Finally it asserts on component state, the
 * wallet and state handlers, and the requests the server recorded. Set the reply and load the data
 * before the action, because Answers clears the request log and screens read state when their view
 * becomes active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Monsu.JSON;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu screens. Scenes are not written, so each test builds in code the components
/// its rule needs and drives the screen's own code. Every test starts on an empty scene
/// (EngineLoop.Reset in the constructor) with a fresh GameState in place of the shared one; the
/// shared one, the game mode and the server folder are put back afterwards.
/// </summary>
public class ScreenTests : IDisposable
{
    /// <summary>
    /// Reflection handle on the private static "instance" field of Singleton&lt;GameState&gt;. The
    /// constructor and Dispose read and write it to swap a per-test GameState in and out. If the
    /// field is renamed, GetField returns null and every test fails in the constructor with a
    /// NullReferenceException.
    /// </summary>
    private static readonly FieldInfo StateInstance = typeof(Singleton<GameState>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// Bag profile with four cards. The bag test expects three pages holding 2, 1 and 1 cards: cat
    /// and hornet on the first page, witch on the second, gorilla on the third. Hornet is the only
    /// card with slot_open true, and it is the card the bag test expects to carry a new sign when
    /// the bag opens.
    /// </summary>
    private const string BagProfile = "{\"ownedCards\":[{\"id\":\"cat\",\"level\":3,\"amount\":0,\"slot_open\":false},{\"id\":\"hornet\",\"level\":1,\"amount\":0,\"slot_open\":true},"
        + "{\"id\":\"witch\",\"level\":2,\"amount\":0,\"slot_open\":false},{\"id\":\"gorilla\",\"level\":1,\"amount\":0,\"slot_open\":false}]}";

    /// <summary>
    /// The singleton value that was in place before this test, restored by Dispose so other test
    /// classes see it again.
    /// </summary>
    private readonly object sharedState;
    /// <summary>
    /// The game mode before this test. Several tests change GameController.CurrentGameMode, which
    /// is static.
    /// </summary>
    private readonly GameController.GameMode sharedMode;
    /// <summary>
    /// The GameState installed for this test only. Tests assert on it directly because the screens
    /// reach the state through the singleton that now points here.
    /// </summary>
    private readonly GameState state;

    public ScreenTests()
    {
        // Clears objects, coroutines and recorded exceptions left by an earlier test before
        // anything is built, so GetComponentsInChildren and EngineLoop.Exceptions see only this
        // test's objects.
        EngineLoop.Reset();
        // The old value is captured before the new state is assigned. Swapping these two steps
        // would save this test's own state and lose the shared one.
        sharedState = StateInstance.GetValue(null);
        sharedMode = GameController.CurrentGameMode;
        state = new GameState();
        StateInstance.SetValue(null, state);
        // With no response folder the server has no reply. The first claim in the activities test
        // depends on this and expects the claim to fail.
        GameServer.ResponseFolder = null;
        GameServer.ClearReceivedRequests();
    }

    public void Dispose()
    {
        // Reset runs before the singleton is restored, so nothing still running from the test can
        // touch the shared state.
        EngineLoop.Reset();
        StateInstance.SetValue(null, sharedState);
        GameController.CurrentGameMode = sharedMode;
        // Clears the folder set by Answers so the next test starts with no replies.
        GameServer.ResponseFolder = null;
        GameServer.ClearReceivedRequests();
    }

    // ---- activities ----

    [Fact]
    public void ActivitiesAreListedOneTabPerTypeAndAClaimedGoalRefreshesItsPage()
    {
        // Hub must exist before the activity view, because BuildActivities stores the view on it.
        UIManage hub = Hub();
        UI_Activity activity = BuildActivities(hub);
        // Three goals of two types. a1 is complete (30 of 30), a2 is half done and a3 belongs to a
        // second type, so the screen should show two tabs, with the first tab holding a1 and a2.
        LoadGoals("[{\"id\":\"a1\",\"type\":\"charge_fee_total\",\"goal\":30,\"progress\":30,\"rewards\":[{\"type\":\"GEMS\",\"amount\":12345}]},"
            + "{\"id\":\"a2\",\"type\":\"charge_fee_total\",\"goal\":60,\"progress\":30,\"rewards\":[]},"
            + "{\"id\":\"a3\",\"type\":\"gem_used_total\",\"goal\":5,\"progress\":1,\"rewards\":[{\"type\":\"CARDS\",\"id\":\"spider\",\"amount\":1}]}]");
        // Activating the view is what fills the tabs and rows in this test, so the goals are
        // loaded before it.
        hub.activityView.SetActive(true);
        UI_ActivityPageButton[] tabs = activity.buttonList.GetComponentsInChildren<UI_ActivityPageButton>();
        // The first tab uses the chosen sprite and the second the not-chosen one. Tabs follow the
        // order in which their types first appear in the goal list.
        Assert.Equal("chosen notChosen", Names(tabs.Select(t => t.buttonImage)));
        Assert.Equal("Activity.Button.charge_fee_total", TextOf(tabs[0].ButtonText));
        Assert.Equal("Activity.Desc.charge_fee_total", TextOf(activity.activityDescription));
        UI_ActivityContent[] rows = activity.contentList.GetComponentsInChildren<UI_ActivityContent>();
        // Progress is written as "progress / goal", and only the rows of the chosen tab's type are
        // listed.
        Assert.Equal(new[] { "30 / 30", "30 / 60" }, rows.Select(r => r.ProgressText.text));
        // a1 has reached its goal and shows the claim label; a2 has not and shows the
        // can-not-claim label.
        Assert.Equal(new[] { "UI.ActivityPanel.Claim", "UI.ActivityPanel.CanNotClaim" }, rows.Select(r => TextOf(r.claimText)));
        // The reward text ends with "x" followed by the amount 12345 in the grouped number form
        // the screen writes.
        Assert.EndsWith("x1万2千3百45", rows[0].rewards.text);

        // Without an answer the claim fails and the page stays as it was.
        rows[0].OnClaimClicked();
        // No response folder is set, so the claim request fails on this step. No award is shown
        // and the row keeps its claim label.
        EngineLoop.Step();
        Assert.False(hub.awardView.activeSelf);
        Assert.Equal("UI.ActivityPanel.Claim", TextOf(rows[0].claimText));

        // The reply carries both the rewards and a new gem balance. It also clears the request
        // log, so the failed claim above is not counted.
        Answers("activity/claim", "{\"rewards\":[{\"type\":\"GEMS\",\"amount\":12345}],\"gameState\":{\"GEMS\":12365}}");
        rows[0].OnClaimClicked();
        EngineLoop.Step();
        // The claim request names the goal by its id.
        Assert.Contains("\"a1\"", OnlyRequest("activity/claim").Body);
        Assert.Equal(12345, Assert.Single(hub.ShownAward).amount);
        // 12365 is not the reward amount 12345, so this shows that the wallet took the balance
        // from the reply's gameState.
        Assert.Equal(12365, state.Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS));
        // A claimed row hides its button and shows the claimed label instead.
        Assert.False(rows[0].claimButton.gameObject.activeSelf);
        Assert.Equal("UI.ActivityPanel.Claimed", TextOf(rows[0].claimText));

        // Switching tabs rebuilds the rows right away with no Step, leaving only a3, and moves the
        // chosen sprite to the second tab.
        tabs[1].OnButtonClicked();
        UI_ActivityContent row = Assert.Single(activity.contentList.GetComponentsInChildren<UI_ActivityContent>());
        Assert.Equal("notChosen chosen", Names(tabs.Select(t => t.buttonImage)));
        Assert.Equal("Activity.Desc.gem_used_total", TextOf(activity.activityDescription));
        // Card rewards are written as the card's name followed by "x" and the amount.
        Assert.Contains("Spiderx1", row.rewards.text);
    }

    [Theory]
    [InlineData("charge_fee_total", false)]
    [InlineData("charge_best", false)]
    [InlineData("gem_used_total", true)]
    public void UnmetGoalClosesTheEventsAndOpensTheShopItsTypeAsksFor(string type, bool lottery)
    {
        // The three cases check where an unmet goal sends the player. Both charge types open the
        // gem shop and gem_used_total opens the lottery.
        UIManage hub = Hub();
        UI_Activity activity = BuildActivities(hub);
        // Both shop views start hidden, so the asserts below show which one the claim click
        // opened.
        hub.gemShopView = UI("gemShop", null, false);
        hub.lotteryView = UI("lottery", null, false);
        LoadGoals("[{\"id\":\"g\",\"type\":\"" + type + "\",\"goal\":5,\"progress\":1,\"rewards\":[]}]");
        hub.activityView.SetActive(true);

        // Progress 1 is below goal 5, so the click leads to a shop instead of a claim.
        Assert.Single(activity.contentList.GetComponentsInChildren<UI_ActivityContent>()).OnClaimClicked();

        // The events view is closed, one shop is opened and no request reaches the server.
        Assert.False(hub.activityView.activeSelf);
        Assert.Equal(lottery, hub.lotteryView.activeSelf);
        Assert.Equal(!lottery, hub.gemShopView.activeSelf);
        Assert.Empty(GameServer.ReceivedRequests);
    }

    [Fact]
    public void NoActivitiesLeaveNoGoalRowsOfTheLastPage()
    {
        UIManage hub = Hub();
        UI_Activity activity = BuildActivities(hub);
        // One goal is loaded and shown first, so this test checks that the rows and tab from that
        // showing are gone afterwards.
        LoadGoals("[{\"id\":\"a1\",\"type\":\"charge_fee_total\",\"goal\":30,\"progress\":0,\"rewards\":[]}]");
        hub.activityView.SetActive(true);
        // The view is closed before the empty goal list is loaded, then reopened, so the refresh
        // on activation runs with no goals.
        hub.activityView.SetActive(false);
        LoadGoals("[]");

        hub.activityView.SetActive(true);

        Assert.Empty(activity.contentList.GetComponentsInChildren<UI_ActivityContent>());
        Assert.Empty(activity.buttonList.GetComponentsInChildren<UI_ActivityPageButton>());
        // With no goals the description switches to the no-activity key, and no tab or row is left
        // behind.
        Assert.Equal("UI.ActivityPanel.NoActivity", TextOf(activity.activityDescription));
    }

    // ---- level buttons and the ready screen ----

    [Theory]
    [InlineData(0, 1, null, "1", "UI.LevelStarTarget.Title", true)]
    [InlineData(1, 1, null, "2", "UI.LevelStarTarget.Title", true)]
    [InlineData(1, 2, "anubis", "2", "UI.LevelBossTarget.Title", false)]
    public void LevelButtonWithStarsOpensTheReadyScreenSetForItsLevel(int difficulty, int level, string boss, string heartCost, string title, bool starGoals)
    {
        // Cases: difficulty 0 and 1 on a normal level, and difficulty 1 on a boss level. The heart
        // cost follows the difficulty ("1" or "2"). Boss levels use the boss title and hide the
        // star goals.
        UIManage hub = Hub();
        UI_CheckpointsReady ready = BuildReady(hub);
        UI_ChooseLevel map = BuildMap(hub, ready);
        map.difficulty = difficulty;
        // Stage ids are "difficulty-scene-level", counted from one. For example, difficulty 1 and
        // level 2 give "2-1-3". The stage holds 2 stars.
        Load("{\"stageData\":[{\"stageId\":\"" + (difficulty + 1) + "-1-" + (level + 1) + "\",\"stars\":2,\"dailyTimes\":0,\"runDate\":\"\",\"firstRewardsStatus\":\"1\"}]}");
        SelectLevelBtn button = BuildLevelButton(map);
        // The star count passed here is 2, so two of the three stars keep starOn and the third
        // gets starOff.
        button.SetView(0, difficulty, level, Art("bg"), Art("number"), 2, true, false, false, boss);
        Assert.Equal("starOn starOn starOff", Names(button.star));

        // Clicking a level with stars closes the map and opens the ready screen in mission mode.
        button.nowUseBtn.onClick.Invoke();

        // SelectLevel is stored as { difficulty, scene, level }, all counted from zero.
        Assert.Equal(new[] { difficulty, 0, level }, state.pveHandler.SelectLevel);
        Assert.False(map.gameObject.activeSelf);
        Assert.True(ready.gameObject.activeSelf);
        Assert.Equal(GameController.GameMode.Mission, GameController.CurrentGameMode);
        Assert.Equal(heartCost, ready.playCost.text);
        Assert.Equal("HEARTS", ready.beginBtnIcon.sprite.name);
        // The ready screen's stars follow the stage's two stars, using the "on" and "off" sprites
        // from BuildReady.
        Assert.Equal("on on off", Names(ready.starImages));
        Assert.Equal(title, ready.levelMsgTitle.text);
        Assert.Equal(starGoals, ready.levelMsgView.activeSelf);
        if (starGoals)
        {
            // Every star goal on a normal level shows the same building-destroying task key.
            Assert.All(ready.starTargets, t => Assert.Equal("Task.Toll-gate.Destroy_the_buildings", t.text));
        }
    }

    [Fact]
    public void LockedLevelShowsItsHintAndANewBossLevelOpensAfterItsAnimation()
    {
        // No ready screen is passed because none of these buttons should open one.
        UIManage hub = Hub();
        UI_ChooseLevel map = BuildMap(hub, null);
        SelectLevelBtn withHint = BuildLevelButton(map), withoutHint = BuildLevelButton(map), boss = BuildLevelButton(map);
        // Zero stars and a locked level. The last flag is true for the button that shows a hint
        // and false for the one that does not.
        withHint.SetView(1, 0, 0, Art("bg"), Art("number"), 0, false, false, true);
        withoutHint.SetView(1, 0, 0, Art("bg"), Art("number"), 0, false, false, false);
        boss.SetView(0, 0, 2, Art("bg"), Art("number"), 0, true, false, false, "anubis");

        // A level with no stars hides the whole star holder, which is the parent of the star
        // images.
        Assert.False(withHint.star[0].transform.parent.gameObject.activeSelf);
        Assert.False(withoutHint.nowUseBtn.interactable);
        // The locked button with a hint stays clickable and opens the hint view with its unlock
        // text. The one without a hint is not interactable.
        withHint.nowUseBtn.onClick.Invoke();
        Assert.True(hub.hintView.activeSelf);
        Assert.Equal("UI.Unlock.MachuPicchu", hub.hintText.text);
        // A boss level hides its general image and shows the boss's first sprite, "_0".
        Assert.False(boss.generalImg.gameObject.activeSelf);
        Assert.Equal("anubis_0", boss.bossImg.sprite.name);
        Assert.False(boss.nowUseBtn.interactable);
        // Show plays the unlock animation. After 2.2 seconds the button becomes interactable and
        // bossOn has the "_2" sprite.
        boss.Show();
        EngineLoop.Run(2.2f);
        Assert.True(boss.nowUseBtn.interactable);
        Assert.Equal("anubis_2", boss.bossOn.sprite.name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FirstClearRewardIsClaimedThroughTheServerAndThenShownNoMore()
    {
        UIManage hub = Hub();
        UI_ChooseLevel map = BuildMap(hub, null);
        // firstRewardsStatus "0" marks the first-clear reward as unclaimed, so the button should
        // offer it.
        Load("{\"stageData\":[{\"stageId\":\"1-1-1\",\"stars\":2,\"dailyTimes\":0,\"runDate\":\"\",\"firstRewardsStatus\":\"0\"}]}");
        SelectLevelBtn button = BuildLevelButton(map);
        button.SetView(0, 0, 0, Art("bg"), Art("number"), 2, true, false, false);
        // The reward card's holder is visible with the COMMON_CARD sprite and the sparkle.
        Assert.True(button.rewardCard.transform.parent.gameObject.activeSelf);
        Assert.Equal("COMMON_CARD", button.rewardCard.sprite.name);
        Assert.True(button.allowGetFirstRewardPraticle.activeSelf);

        Answers("stage/firstreward", "{\"rewards\":[{\"type\":\"CARDS\",\"id\":\"hornet\",\"amount\":1}],"
            + "\"stageData\":[{\"stageId\":\"1-1-1\",\"stars\":2,\"dailyTimes\":0,\"runDate\":\"\",\"firstRewardsStatus\":\"1\"}]}");
        // When a first reward is waiting, the click claims it instead of opening the ready screen,
        // so the map stays active.
        button.nowUseBtn.onClick.Invoke();
        EngineLoop.Step();

        Assert.Contains("\"1-1-1\"", OnlyRequest("stage/firstreward").Body);
        Assert.True(map.gameObject.activeSelf);
        // The award view shows the card from the reply.
        Assert.Equal("hornet", Assert.Single(hub.ShownAward).id);
        Assert.False(button.rewardCard.transform.parent.gameObject.activeSelf);
        // The reply's stageData sets the status to 1, so a button built after this point shows no
        // reward.
        Assert.Equal(1, state.pveHandler.GetFirstRewarded(0, 0, 0));
        SelectLevelBtn again = BuildLevelButton(map);
        again.SetView(0, 0, 0, Art("bg"), Art("number"), 2, true, false, false);
        Assert.False(again.rewardCard.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void LevelMapPutsOneButtonPerLevelOpenWhenTheOneBeforeHasAStar()
    {
        UIManage hub = Hub();
        // Only stage 1-1-1 has stars. The map should open level 2, whose previous level has a
        // star, and keep level 3 showing as its boss.
        Load("{\"stageData\":[{\"stageId\":\"1-1-1\",\"stars\":2,\"dailyTimes\":0,\"runDate\":\"\",\"firstRewardsStatus\":\"1\"}]}");
        UI_CheckpointsReady ready = BuildReady(hub);
        UI_ChooseLevel map = BuildMap(hub, ready);
        // The map fills its level list over time after activation, so half a second of frames runs
        // before the buttons are read.
        EngineLoop.Run(0.5f);
        SelectLevelBtn[] buttons = map.levelList.GetComponentsInChildren<SelectLevelBtn>();
        Assert.Equal("starOn starOn starOff", Names(buttons[0].star));
        Assert.False(buttons[1].star[0].transform.parent.gameObject.activeSelf);
        // Only the second button's level number is placed at y 10. The first and third stay at 0.
        Assert.Equal(new[] { 0f, 10f, 0f }, buttons.Select(b => b.levelNumber.transform.localPosition.y));
        // The open second level uses the normal background, and the third shows the anubis boss
        // sprite.
        Assert.Equal("bgNormal anubis_0", Names(new[] { buttons[1].generalImg, buttons[2].bossImg }));

        // Level 2 has no stars but is open, so the click selects { 0, 0, 1 } and opens the ready
        // screen.
        buttons[1].nowUseBtn.onClick.Invoke();
        Assert.Equal(new[] { 0, 0, 1 }, state.pveHandler.SelectLevel);
        Assert.True(ready.gameObject.activeSelf);

        // The next scene's map: its second level is locked and tells what unlocks it.
        hub.OpenChooseLevel(0, 1, 0, null);
        // A Step lets the map rebuild its list for scene 1. The second scene has two levels.
        EngineLoop.Step();
        buttons = map.levelList.GetComponentsInChildren<SelectLevelBtn>();
        Assert.Equal(2, buttons.Length);
        buttons[1].nowUseBtn.onClick.Invoke();
        Assert.Equal("UI.Unlock.MachuPicchu", hub.hintText.text);
        // The locked level shows its unlock hint and leaves the ready screen closed.
        Assert.False(ready.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReadyScreenForPvpAndEndlessSetsModeCostAndTheEndlessRanking()
    {
        UIManage hub = Hub();
        UI_CheckpointsReady ready = BuildReady(hub);
        UI_EndlessRankView view = BuildRankView(hub);
        // SetPVPInfo sets the Compete mode and the PvP heart cost from the game configs, and hides
        // the ranking and level panels.
        ready.SetPVPInfo();
        ready.gameObject.SetActive(true);
        Assert.Equal(GameController.GameMode.Compete, GameController.CurrentGameMode);
        Assert.Equal(GameDatas.configs.HeartCost_PVP.ToString(), ready.playCost.text);
        Assert.False(ready.endlessRankView.activeSelf);
        Assert.False(ready.levelMsgView.activeSelf);

        // Four ranked players are listed out of order. The player (userId 7) is rank 2, so the
        // full list should show ann, me, bo, cy.
        Answers("classic/tops", "{\"myRank\":2,\"me\":{\"rank\":2,\"userId\":7,\"name\":\"me\"},\"tops\":[{\"rank\":2,\"userId\":7,\"name\":\"me\"},"
            + "{\"rank\":1,\"userId\":3,\"name\":\"ann\"},{\"rank\":3,\"userId\":4,\"name\":\"bo\"},{\"rank\":4,\"userId\":5,\"name\":\"cy\"}]}");
        // Scene index 1 is sent as "map":2, one higher than the index.
        state.pveHandler.SelectLevel[1] = 1;
        ready.ShowEndlessRankListView();
        EngineLoop.Step();
        Assert.Contains("\"map\":2", OnlyRequest("classic/tops").Body);
        Assert.True(hub.endlessRankView.activeSelf);
        UI_EndlessRankItem[] all = view.rankList.GetComponentsInChildren<UI_EndlessRankItem>();
        Assert.Equal(new[] { "ann", "me", "bo", "cy" }, all.Select(r => r.nameText.text));
        // Rows are sorted by rank. The top three get medals, and only the row with the player's
        // own userId is highlighted.
        Assert.Equal(new[] { "1", "2", "3", "4" }, all.Select(r => r.rankText.text));
        Assert.Equal(new[] { true, true, true, false }, all.Select(r => r.medalImage.gameObject.activeSelf));
        Assert.Equal(new[] { false, true, false, false }, all.Select(r => r.highlightObject.activeSelf));
        // Closing the full ranking view removes its rows.
        hub.OpenEndlessRankView(false);
        EngineLoop.Step();
        Assert.Empty(view.rankList.GetComponentsInChildren<UI_EndlessRankItem>());

        // SetEndlessInfo is called twice on purpose. The top list still holds four rows, not
        // eight, so a second call replaces the earlier rows.
        ready.SetEndlessInfo();
        ready.SetEndlessInfo();
        EngineLoop.Step();
        UI_EndlessRankItem[] rows = ready.TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>();
        // The top list has the player's own row first, then the top three. Medal sprites are
        // picked by rank from gold, silver, bronze, so rank 2 gets silver.
        Assert.Equal(new[] { "me", "ann", "me", "bo" }, rows.Select(r => r.nameText.text));
        Assert.Equal("silver gold silver bronze", Names(rows.Select(r => r.medalImage)));
        Assert.Equal(GameController.GameMode.Classic, GameController.CurrentGameMode);
        Assert.True(ready.endlessRankView.activeSelf);
        Assert.True(ready.classicOpenAllList.activeSelf);
        Assert.False(ready.matchOpenAllList.activeSelf);
    }

    [Fact]
    public void ReadyScreenForAMatchShowsItsTicketAndRanking()
    {
        UIManage hub = Hub();
        UI_CheckpointsReady ready = BuildReady(hub);
        UI_EndlessRankView view = BuildRankView(hub);
        // myRank 0 means the player is unranked. The reply is still in place when SetMatchInfo
        // asks for the top list below.
        Answers("match/tops", "{\"myRank\":0,\"tops\":[{\"rank\":1,\"userId\":3,\"name\":\"ann\"}]}");
        ready.OnShowMatchTopsClicked();
        EngineLoop.Step();
        Assert.True(hub.endlessRankView.activeSelf);
        Assert.Equal("ann", Assert.Single(view.rankList.GetComponentsInChildren<UI_EndlessRankItem>()).nameText.text);

        ready.SetMatchInfo(MatchType.COIN);
        ready.gameObject.SetActive(true);

        UI_EndlessRankItem[] rows = ready.TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>();
        // An unranked player's row shows "-" and no medal, followed by ann with rank 1 and a
        // medal.
        Assert.Equal(new[] { "-", "1" }, rows.Select(r => r.rankText.text));
        Assert.Equal(new[] { false, true }, rows.Select(r => r.medalImage.gameObject.activeSelf));
        Assert.Equal("ann", rows[1].nameText.text);
        Assert.Equal(GameController.GameMode.Match, GameController.CurrentGameMode);
        Assert.Equal("COINS", ready.beginBtnIcon.sprite.name);
        // A coin match costs 500 coins, and the start button uses the COINS icon.
        Assert.Equal("500", ready.playCost.text);
        Assert.True(ready.matchOpenAllList.activeSelf);
        Assert.False(ready.classicOpenAllList.activeSelf);
    }

    [Theory]
    [InlineData(GameController.GameMode.Mission, "map", 0)]
    [InlineData(GameController.GameMode.Classic, "map", 1)]
    [InlineData(GameController.GameMode.Compete, "ladder", 0)]
    [InlineData(GameController.GameMode.Practice, null, 0)]
    public void BackKeyLeavesTheReadyScreenForTheScreenItsModeCameFrom(GameController.GameMode mode, string opened, int mapShown)
    {
        // Mission and Classic go back to the map; Classic keeps map index 1, taken from
        // SelectLevel[1]. Compete goes back to the ladder. Practice opens neither screen.
        UIManage hub = Hub();
        UI_CheckpointsReady ready = BuildReady(hub);
        UI_ChooseLevel map = BuildMap(hub, ready);
        // The map is hidden first, so a visible map afterwards can only come from the back key.
        map.gameObject.SetActive(false);
        hub.ladderView = UI("ladder", null, false);
        state.pveHandler.SelectLevel[1] = 1;
        ready.SetPVPInfo();
        ready.gameObject.SetActive(true);
        // The mode is set after SetPVPInfo, because that call sets Compete itself.
        GameController.CurrentGameMode = mode;

        // The key press takes effect on the next Step, when the back-button handling reads Input.
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Step();

        Assert.False(ready.gameObject.activeSelf);
        Assert.Equal(opened == "map", map.gameObject.activeSelf);
        Assert.Equal(opened == "ladder", hub.ladderView.activeSelf);
        Assert.Equal(mapShown, map.map);
    }

    // ---- the card bag ----

    [Fact]
    public void CardBagIsPagedBySlotAndAReadPageLosesItsNewSigns()
    {
        UIManage hub = Hub();
        // The card/read reply is the bag profile with every slot_open set to false, so applying it
        // clears the new signs.
        Answers("card/read", BagProfile.Replace("true", "false"));
        UI_CheckpointsReady ready = OpenBag(hub);
        // Passing true counts inactive cards too, giving two cards on the first page and one each
        // on the other two.
        Assert.Equal(new[] { 2, 1, 1 }, ready.cardList.Select(l => l.GetComponentsInChildren<CardUI>(true).Length));
        Assert.Equal(new[] { true, false, false }, ready.cardList.Select(l => l.gameObject.activeSelf));
        // Only the first page has an unseen card (hornet), so only its page marker is shown.
        Assert.Equal(new[] { true, false, false }, ready.hasNewCardSign.Select(s => s.gameObject.activeSelf));
        CardUI hornet = ready.GetCardByCardId("hornet");
        Assert.True(hornet.isNewSign.activeSelf);
        // The page-0 read request is seen by the server only after a Step.
        EngineLoop.Step();
        Assert.Contains("\"page\":0", OnlyRequest("card/read").Body);

        // RefreshBag(1) shows the second page and sets its tab to the tabOn sprite. By now the
        // read reply has cleared hornet's sign and page 0's marker.
        ready.RefreshBag(1);
        Assert.Equal(new[] { false, true, false }, ready.cardList.Select(l => l.gameObject.activeSelf));
        Assert.Equal("tabOff tabOn tabOff", Names(ready.bagPageButtons.Select(b => b.GetComponent<Image>())));
        Assert.False(hornet.isNewSign.activeSelf);
        Assert.False(ready.hasNewCardSign[0].gameObject.activeSelf);

        // A swipe to the right from the first page wraps round to the last one.
        ready.RefreshBag(0);
        // Dragging the content 200 to the right on the first page counts as a swipe toward the
        // previous page. From page 0 that wraps round to page 2.
        ready.bagScrollrect.content.anchoredPosition = new Vector2(200, 0);
        ready.OnScrollRectEndDrag();
        // The scroll rect's content moves to the target page at once, and that tab's first child
        // ("on") is shown.
        Assert.Same(ready.cardList[2], ready.bagScrollrect.content);
        Assert.True(ready.bagPageButtons[2].transform.GetChild(0).gameObject.activeSelf);
        // The page objects themselves switch only after the move plays out; 1.1 seconds covers it.
        EngineLoop.Run(1.1f);
        Assert.Equal(new[] { false, false, true }, ready.cardList.Select(l => l.gameObject.activeSelf));
    }

    [Fact]
    public void WeaponIsEquippedAndUnequippedThroughTheServerAndKeptOnTheHeroModel()
    {
        UIManage hub = Hub();
        // The reply is empty JSON. The equip state comes from the local change, not from the
        // reply.
        Answers("card/equip", "{}");
        UI_CheckpointsReady ready = OpenBag(hub);
        ready.RefreshBag(1);
        CardUI witch = ready.GetCardByCardId("witch");
        Assert.False(witch.equipSign.activeSelf);
        // Clears the failed card/read request from opening the bag, so OnlyRequest sees only the
        // equip request.
        GameServer.ClearReceivedRequests();

        witch.OnClick();
        // The popup opens after a short delay, so half a second runs before it is checked.
        EngineLoop.Run(0.5f);
        Assert.True(ready.selectCardObj.activeSelf);
        Assert.Equal("Fitcard.Btn.equip", ready.euqipBtnText.text);
        ready.EquipCard();
        // CurrentCards changes right away. The request reaches the server only after the Step
        // below.
        Assert.Equal(new[] { "witch" }, state.CurrentCards);
        EngineLoop.Step();
        Assert.Contains("\"cards\":[\"witch\"]", OnlyRequest("card/equip").Body);
        Assert.True(witch.equipSign.activeSelf);
        Assert.False(ready.selectCardObj.activeSelf);
        // The equipped weapon is also put on the hero model in the ready screen's showcase.
        Assert.Equal("witch", WeaponOnModel(ready));

        witch.OnClick();
        EngineLoop.Run(0.5f);
        // Clicking an equipped card turns the popup button into unequip. Using it empties
        // CurrentCards and removes the weapon from the model.
        Assert.Equal("Fitcard.Btn.unEquip", ready.euqipBtnText.text);
        ready.EquipCard();
        EngineLoop.Step();
        Assert.Empty(state.CurrentCards);
        Assert.False(witch.equipSign.activeSelf);
        Assert.Equal("", WeaponOnModel(ready));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EquippingACardReplacesTheCardInItsSlot()
    {
        UIManage hub = Hub();
        Answers("card/equip", "{}");
        UI_CheckpointsReady ready = OpenBag(hub);
        // Cat and hornet share the first page's slot. Equipping one after the other should leave
        // only hornet.
        CardUI cat = ready.GetCardByCardId("cat"), hornet = ready.GetCardByCardId("hornet");

        foreach (CardUI card in new[] { cat, hornet })
        {
            card.OnClick();
            EngineLoop.Run(0.5f);
            ready.EquipCard();
            EngineLoop.Step();
        }

        Assert.Equal(new[] { "hornet" }, state.CurrentCards);
        Assert.True(hornet.equipSign.activeSelf);
        Assert.False(cat.equipSign.activeSelf);
        // Each equip sends the full list of equipped cards, so the last request holds only hornet.
        Assert.Contains("\"cards\":[\"hornet\"]", GameServer.ReceivedRequests.Last().Body);
    }

    [Theory]
    [InlineData(true, "cat", "Cat 3 2 0 0 0")]
    [InlineData(false, "witch", "Witch 2 2.5 2 0")]
    public void CardDetailShowsTheCardsNameLevelAndAttributesAtThatLevel(bool playerCard, string id, string shown)
    {
        UIManage hub = Hub();
        // The card detail view starts hidden with a name, a level and four attribute texts. Unused
        // attributes are hidden, not cleared.
        hub.cardMsgView = UI("cardMsg", null, false);
        UI_CardMsg view = hub.cardMsgView.AddComponent<UI_CardMsg>();
        view.cardName = Add<Text>(view.transform);
        view.cardLevel = Add<Text>(view.transform);
        view.attributes = Many<Text>(view.transform, 4);
        // Loaded before BuildReady, so the bag is built from these cards when the ready screen
        // opens.
        Load(BagProfile);
        UI_CheckpointsReady ready = BuildReady(hub);
        if (playerCard)
        {
            ready.SetPVPInfo();
        }
        else
        {
            ready.SetEquipCard();
        }
        ready.gameObject.SetActive(true);

        ready.GetCardByCardId(id).OnClick();
        // ShowCardMsg shows the card last picked with OnClick.
        ready.ShowCardMsg();

        Assert.True(hub.cardMsgView.activeSelf);
        Assert.Equal(shown, string.Join(" ", new[] { view.cardName, view.cardLevel }.Concat(view.attributes.Where(a => a.gameObject.activeSelf)).Select(t => t.text)));
    }

    // ---- the prompt box ----

    [Fact]
    public void PromptBoxShowsItsTextAndItsButtonHidesItBeforeRunningOnlyTheLatestCallback()
    {
        UI_promptBox box = BuildPrompt(Hub());
        int old = 0;
        // The first Show's callback counts in old. The second Show must replace it.
        box.Show("Title", "Old", "OK", () => old++);
        bool ran = false, hiddenFirst = false;
        // The callback records whether the box was already hidden when it ran.
        box.Show("Title", "Some text", "OK", () => { ran = true; hiddenFirst = !box.gameObject.activeSelf; });
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal(new[] { "Title", "Some text", "OK" }, new[] { box.tittle, box.context, box.btnStr }.Select(TextOf));
        // A plain prompt hides the cost group.
        Assert.False(box.resourceObjects.activeSelf);
        Assert.False(ran);

        box.btn.onClick.Invoke();

        Assert.True(ran);
        Assert.True(hiddenFirst);
        // The replaced callback never ran.
        Assert.Equal(0, old);
    }

    [Fact]
    public void CostPromptPaysMissingCoinsWithGems()
    {
        UI_promptBox box = BuildPrompt(Hub());
        // 150 coins against a price of 400 leaves 250 coins short. The prompt offers to cover them
        // with 3 gems, and 20 gems is enough.
        state.Wallet.SetBalanceForCurrency(Wallet.Currency.COINS, 150);
        state.Wallet.SetBalanceForCurrency(Wallet.Currency.GEMS, 20);
        int[] paid = null;

        state.Wallet.TryPurchaseItem(Wallet.Currency.COINS, 400, (coins, gems) => paid = new[] { coins, gems });
        Assert.True(box.gameObject.activeSelf);
        Assert.True(box.resourceObjects.activeSelf);
        // A cost prompt shows the cost group in place of the button label.
        Assert.False(box.btnStr.gameObject.activeSelf);
        Assert.Equal("3", box.resourceAmount.text);
        Assert.Equal("GEMS", box.resourceIcon.sprite.name);
        Assert.Equal("PromptBox.Content.LackCoins", TextOf(box.context));
        Assert.True(box.btn_backup.gameObject.activeSelf);
        // The backup button is shown and the main button moves to x -120 to make room.
        Assert.Equal(-120f, ((RectTransform)box.btn.transform).anchoredPosition.x);
        // Nothing is paid until the button is pressed.
        Assert.Null(paid);

        box.btn.onClick.Invoke();
        // The callback gets every coin held (150) and the 3 gems.
        Assert.Equal(new[] { 150, 3 }, paid);
        Assert.False(box.gameObject.activeSelf);
        Assert.False(box.btn_backup.gameObject.activeSelf);
        // Closing hides the backup button and puts the main button back at x 0.
        Assert.Equal(0f, ((RectTransform)box.btn.transform).anchoredPosition.x);
    }

    // ---- the boss picker ----

    [Fact]
    public void BossPickerChoosesTheTappedBossAndUpgradesItThroughTheServer()
    {
        UIManage hub = Hub();
        // Two owned bosses: anubis with 7 frags and anubis1, which is the equipped PvP boss.
        // anubis2 is listed but not owned.
        Load("{\"ownedBosses\":[{\"bossId\":\"anubis\",\"level\":1,\"frags\":7},{\"bossId\":\"anubis1\",\"level\":1,\"frags\":0}],"
            + "\"gameState\":{\"GEMS\":100,\"COINS\":2000,\"pvpBoss\":\"anubis1\"}}");
        SelectBoss picker = OpenBossPicker(hub, out UI_CheckpointsReady_ShowHero show);
        BossCard[] cards = picker.bossList.GetComponentsInChildren<BossCard>();
        Assert.Equal(new[] { "Boss.Name.anubis", "Boss.Name.anubis1", "Boss.Name.anubis2" }, cards.Select(c => c.bossName.text));
        // Bosses the player does not own are shown locked.
        Assert.Equal(new[] { false, false, true }, cards.Select(c => c.lockObject.activeSelf));
        Assert.Equal(new[] { false, true, false }, cards.Select(c => c.equipSign.activeSelf));
        // Level 1 lights one of five stars, using starSprites { off, on } indexed by lit or not.
        Assert.Equal("on off off off off", Names(cards[0].stars));

        // Tapping a boss equips it, moves the equipped sign to it and opens the upgrade view.
        cards[0].button.onClick.Invoke();
        EngineLoop.Step();
        Assert.Equal("anubis", state.bossManage.equipBossId);
        Assert.Equal(new[] { true, false, false }, cards.Select(c => c.equipSign.activeSelf));
        // The boss holder keeps one model: the old one is replaced, not added to.
        Assert.Equal("anubis(Clone)", Assert.Single(show.bossModelHolder.Cast<Transform>()).name);
        Assert.True(picker.lvUpView.activeSelf);
        // Upgrading from level 1 takes 5 frags (7 held) and 500 coins.
        Assert.Equal(new[] { "7/5", "500" }, picker.priceAmounts.Select(p => p.text));
        Assert.Equal("COINS", picker.prices[1].sprite.name);

        // The reply sets level 2 with 2 frags left and a balance of 1500 coins.
        Answers("boss/upgrade", "{\"ownedBosses\":[{\"bossId\":\"anubis\",\"level\":2,\"frags\":2}],\"gameState\":{\"GEMS\":100,\"COINS\":1500}}");
        picker.upLvBtn.onClick.Invoke();
        EngineLoop.Step();
        // The request carries the coin and gem amounts being paid: 500 coins and no gems.
        Assert.Contains("\"coins\":500", OnlyRequest("boss/upgrade").Body);
        Assert.Contains("\"gems\":0", OnlyRequest("boss/upgrade").Body);
        Assert.Equal(2, state.bossManage.GetBossFromId("anubis").bossLv);
        Assert.Equal("on on off off off", Names(picker.stars));
        Assert.Equal("on on off off off", Names(cards[0].stars));
        // After the upgrade the frags line shows the new need, 2 of 10, and both sets of stars
        // show level 2.
        Assert.Equal("2/10", picker.priceAmounts[0].text);
        Assert.Equal(1500, state.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
    }

    [Theory]
    [InlineData(3, 2000, "UI.SelectBoss.NeedFrags")]
    [InlineData(7, 100, "PromptBox.Content.LackCoins")]
    public void BossUpgradeShortOfFragsOrCoinsPromptsAndSendsNothing(int frags, int coins, string prompt)
    {
        // Case one: 3 frags against a need of 5. Case two: 7 frags but 100 coins against a price
        // of 500. Each case gets its own prompt.
        UIManage hub = Hub();
        UI_promptBox box = BuildPrompt(hub);
        Load("{\"ownedBosses\":[{\"bossId\":\"anubis\",\"level\":1,\"frags\":" + frags + "}],\"gameState\":{\"GEMS\":0,\"COINS\":" + coins + "}}");
        SelectBoss picker = OpenBossPicker(hub, out _);
        // Selecting the boss opens the upgrade view, whose button is pressed next.
        picker.bossList.GetComponentsInChildren<BossCard>()[0].OnClick();

        picker.upLvBtn.onClick.Invoke();
        EngineLoop.Step();

        Assert.True(box.gameObject.activeSelf);
        Assert.Equal(prompt, TextOf(box.context));
        // Neither shortage sends a request, and the level stays at 1.
        Assert.Empty(GameServer.ReceivedRequests);
        Assert.Equal(1, state.bossManage.GetBossFromId("anubis").bossLv);
    }

    // ---- mail ----

    [Fact]
    public void MailRowShowsEachAttachmentOnceWithItsIconAndAmount()
    {
        // The hub's return value is not needed. The row only needs the hub's scene objects to
        // exist.
        Hub();
        MailItem row = BuildMailRow();
        Mail mail = new Mail(JSONObject.Parse("{\"id\":\"m1\",\"icon\":\"Rests\",\"title\":\"Hello\",\"attachment\":[{\"type\":\"GEMS\",\"amount\":5},"
            + "{\"type\":\"CARDS\",\"id\":\"cat\",\"amount\":2},{\"type\":\"JDCARD\",\"amount\":3}]}"));

        // SetView is called twice on purpose. Unity destroys the first call's attachment objects
        // at the end of the frame, so after the Step only one set remains.
        row.SetView(mail);
        row.SetView(mail);
        EngineLoop.Step();

        Transform[] attachments = row.attachementParent.transform.Cast<Transform>().ToArray();
        // A currency attachment uses its type as icon, a card uses the card's name, and the JDCARD
        // type uses its own icon.
        Assert.Equal("GEMS Cat JDCARD", Names(attachments.Select(a => a.GetComponentInChildren<Image>())));
        // Currency and card amounts are written "X" plus the amount. JDCARD is written as the
        // amount followed by a currency key.
        Assert.Equal(new[] { "X5", "X2", "3UI.Common.Currency" }, attachments.Select(a => a.GetComponentInChildren<Text>().text));
        Assert.Equal("Hello", row.mailTitle.text);
    }

    [Theory]
    [InlineData("Match", "m1;3", "t", "Mail.Match_3", "Match")]
    [InlineData("EndlessTiming", "m2", "weekly", "Mail.Endless_weekly", "EndlessTiming")]
    [InlineData("rank", "m3", "t", "rank", "Rank")]
    [InlineData("whatever", "m4", "Hello", "Hello", "Rests")]
    public void MailTitleAndIconFollowTheMailType(string icon, string id, string title, string shownTitle, string shownIcon)
    {
        Hub();
        MailItem row = BuildMailRow();

        row.SetView(new Mail(JSONObject.Parse("{\"id\":\"" + id + "\",\"icon\":\"" + icon + "\",\"title\":\"" + title + "\",\"text\":[\"x\"]}")));

        Assert.Equal(shownTitle, row.mailTitle.text);
        Assert.Equal(shownIcon, row.mailIcon.sprite.name);
    }

    // ---- cards ----

    [Theory]
    [InlineData(new[] { "cat", "witch", "spider" }, false)]
    [InlineData(new[] { "cat", "spider" }, true)]
    public void CardOpeningGivesEachCardACommonRareEpicStoneAndEndsWithContinue(string[] ids, bool twoCardSlots)
    {
        UIManage hub = Hub();
        // The card-opening screen adds one won card under showCardsScript for each card opened.
        hub.showCardsScript = UI("wonCards").AddComponent<UI_ShowCards>();
        NewCardsSequence sequence = BuildSequence();
        BackButtonManager back = SceneSingleton<BackButtonManager>.Instance;
        bool allOpened = false, done = false;

        // The cards are looked up by id. done is set by the continue button, and allOpened is set
        // once every stone is open.
        sequence.ShowCardOpenSequence(ids.Select(CardDefinitions.GetDefinitionForCardId).ToList(), () => done = true, () => allOpened = true);
        // The back key stays disabled while the opening sequence runs.
        Assert.True(back.BackButtonDisabled);
        // The stones are given 0.3 seconds each to appear.
        EngineLoop.Run(0.3f * ids.Length);
        UnopenedCard[] stones = sequence.GetComponentsInChildren<UnopenedCard>();
        // Three cards use the one-or-three slots and two cards use the pair slots.
        Transform[] slots = twoCardSlots ? sequence.cardPositionTwoCards : sequence.cardPositionOneOrThreeCards;
        Assert.Equal(ids.Length, stones.Length);
        // All of these test cards are laid out as common, rare or epic stones, so each stone is a
        // clone of that prototype.
        Assert.All(stones, s => Assert.Equal("stoneCommonRareEpic(Clone)", s.name));
        Assert.All(stones, s => Assert.Contains(s.transform.parent, slots));
        Assert.Equal(ids.Length, hub.showCardsScript.transform.childCount);

        foreach (UnopenedCard stone in stones)
        {
            // The continue button stays hidden until the last stone has been opened.
            Assert.False(sequence.continueButton.gameObject.activeSelf);
            stone.OnClick();
            // A stone opens in 0.2 seconds (openTime in Stone), so 0.3 seconds is enough to show
            // its front.
            EngineLoop.Run(0.3f);
            Assert.True(stone.CardFront.activeSelf);
        }
        Assert.True(allOpened);
        sequence.continueButton.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Step();

        // Continue runs done, hides the sequence and turns the back key on again.
        Assert.True(done);
        Assert.False(sequence.gameObject.activeSelf);
        Assert.False(back.BackButtonDisabled);
        // After the Step no stone is left, even among inactive children.
        Assert.Empty(sequence.GetComponentsInChildren<UnopenedCard>(true));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CardFaceShowsOneStarPerLevelSpacedAroundItsCentre()
    {
        // Cat is added to the player's cards at level 3 before its face is drawn.
        state.cardManage.AddCard("cat", 3, 0, false);
        BasicCardInfo info = Add<BasicCardInfo>(null);
        info.nameText = Add<Text>(info.transform);
        info.cardCountIndicatorPrototype = Add<BoundingBox>(info.transform);
        // Stars are spaced by the indicator's size. With a width of 2, three stars sit at -2, 0
        // and 2 around the centre.
        info.cardCountIndicatorPrototype.size = new Vector3(2, 2, 1);
        // The indicator prototype is hidden, so only the copied stars are counted below.
        info.cardCountIndicatorPrototype.gameObject.SetActive(false);
        CardDefinition cat = CardDefinitions.GetDefinitionForCardId("cat");

        info.SetData(cat);
        Assert.Equal(new[] { -2f, 0f, 2f }, info.GetComponentsInChildren<BoundingBox>().Select(s => s.transform.localPosition.x).OrderBy(x => x));
        Assert.Equal("Cat", info.nameText.text);

        // Level 99 is capped at the highest card level. Destroy is deferred, so a Step runs before
        // counting.
        info.SetData(cat, 99);
        EngineLoop.Step();
        Assert.Equal(GameDatas.cards.MaxCardLevel, info.GetComponentsInChildren<BoundingBox>().Length);
        info.SetData(cat, 1);
        EngineLoop.Step();
        // A single star sits at the centre, x 0.
        Assert.Equal(0f, Assert.Single(info.GetComponentsInChildren<BoundingBox>()).transform.localPosition.x);
    }

    [Fact]
    public void LevelUpReplaysOnlyTheLastStarsEvenWhenAskedForMore()
    {
        BasicCardInfo info = Add<BasicCardInfo>(null);
        info.cardCountIndicatorPrototype = Add<BoundingBox>(info.transform);
        Animation glow = Add<Animation>(info.cardCountIndicatorPrototype.transform);
        (glow.clip, glow.playAutomatically) = (new AnimationClip(), false);
        info.cardCountIndicatorPrototype.gameObject.SetActive(false);
        info.SetData(CardDefinitions.GetDefinitionForCardId("cat"), 3);
        Animation[] stars = info.GetComponentsInChildren<Animation>();

        // Asking for one star plays only the last of the three. The call starts on the spot, with
        // no Step.
        info.StartCoroutine(info.AnimateLastStars(1));
        Assert.Equal(new[] { false, false, true }, stars.Select(a => a.isPlaying));
        // Asking for five of three stars plays all three without raising an exception.
        info.StartCoroutine(info.AnimateLastStars(5));
        Assert.All(stars, a => Assert.True(a.isPlaying));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the back key ----

    [Fact]
    public void BackKeyRunsOnlyTheTopHandlerSuchAsAPromptOutsideTheMenu()
    {
        UI_promptBox box = BuildPrompt(Hub());
        int below = 0;
        // A handler registered before the prompt. It should run only once the prompt is gone.
        SceneSingleton<BackButtonManager>.Instance.SetBackButtonAction(() => below++);
        // LackGems(false) shows a one-button prompt with the OK label and registers its own back
        // handler above the earlier one.
        box.LackGems(false);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("UI.Common.OK", TextOf(box.btnStr));

        Input.PressKey(KeyCode.Escape);
        EngineLoop.Step();
        // Escape closes the prompt and does not reach the handler below.
        Assert.False(box.gameObject.activeSelf);
        Assert.Equal(0, below);

        // The hidden prompt took its handler off, so the next one runs.
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Step();
        Assert.Equal(1, below);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void BackKeyIsIgnoredWhileDisabledOrLoading(bool disabled, bool loading)
    {
        Hub();
        BackButtonManager back = SceneSingleton<BackButtonManager>.Instance;
        int ran = 0;
        // The handler counts runs and must stay at zero in both cases.
        back.SetBackButtonAction(() => ran++);
        if (disabled)
        {
            // Disabled twice and enabled once: still disabled.
            back.BackButtonDisabled = true;
            back.BackButtonDisabled = true;
            back.BackButtonDisabled = false;
        }
        if (loading)
        {
            // Setting a loading background on the Loading object from Hub puts the scene into
            // loading, which blocks the back key.
            SceneSingletonRequireExisting<Loading>.Instance.loadingBackground = UI("loadingBackground");
        }

        Input.PressKey(KeyCode.Escape);
        EngineLoop.Step();

        Assert.Equal(0, ran);
    }

    // ---- the showcase's weapon ----

    [Fact]
    public void TakingOffAReplacedWeaponLeavesTheNewOneOnTheShowModel()
    {
        // The showcase model is loaded from Resources and cloned, so the test works on its
        // CustomizationItemHandler directly.
        GameObject model = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/UIShowModel/Bao"));
        CustomizationItemHandler handler = model.GetComponent<CustomizationItemHandler>();
        handler.SetCustomizationItem("witch");
        handler.SetCustomizationItem("spider");
        // Removing witch after spider replaced it does not clear the weapon slot. Spider stays.
        handler.RemoveCustomizationItem("witch");
        Assert.Equal("spider", handler.skeletonRenderer.skeleton.FindSlot("weapon").Attachment.Name);
    }

    [Fact]
    public void MountShownBeforeAnyHeroCarriesTheWeapon()
    {
        BagShowModelManage show = ShowModels();
        // The weapon is set before any hero exists, and the mount created next still carries it.
        show.CreateModel("Item", "witch");
        show.CreateModel("Mount", "gorilla");
        Assert.Equal("witch", WeaponOn(show.mountModel));
    }

    [Fact]
    public void OtherPlayersModelSkipsCardsWithNoDefinition()
    {
        BagShowModelManage show = ShowModels();
        // Dragon has no card definition and is skipped. Gorilla still becomes the mount.
        show.CreateAllOthersModels(new[] { "dragon", "gorilla" });
        Assert.Equal("Gorilla(Clone)", show.mountModel.transform.GetChild(0).name);
    }

    [Fact]
    public void OtherPlayerWithoutAMountShowsTheBareHero()
    {
        BagShowModelManage show = ShowModels();
        show.CreateAllOthersModels(new[] { "gorilla" });
        // A second call with no mount clears the gorilla from the first call. The Step lets the
        // deferred destroy finish before the mount holder is counted.
        show.CreateAllOthersModels(new[] { "cat" });
        EngineLoop.Step();
        Assert.Equal(0, show.mountModel.transform.childCount);
        // With no mount the hero's model is active.
        Assert.True(show.heroModel.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void OtherPlayerWithAnotherWeaponOnlyGetsThatWeapon()
    {
        BagShowModelManage show = ShowModels();
        show.CreateAllOthersModels(new[] { "gorilla", "witch" });
        // The second call's weapon replaces the first on both the hero and the mount.
        show.CreateAllOthersModels(new[] { "gorilla", "spider" });
        Assert.Equal(("spider", "spider"), (WeaponOn(show.heroModel), WeaponOn(show.mountModel)));
    }

    // ---- building the screens ----

    /// <summary>The menu's hub with the loading screen, the menu sounds, the award and the hint.</summary>
    private static UIManage Hub()
    {
        // Loading and MenuSoundManager are created in the scene for screens that look them up. The
        // back-key test fetches Loading through SceneSingletonRequireExisting.
        UIManage hub = new GameObject("UIManage").AddComponent<UIManage>();
        new GameObject("Loading").AddComponent<Loading>();
        new GameObject("MenuSound").AddComponent<MenuSoundManager>();
        // The award and hint views start hidden, so tests can check that a screen opened them.
        hub.awardView = UI("award", null, false);
        hub.hintView = UI("hint", null, false);
        hub.hintText = Add<Text>(hub.hintView.transform);
        return hub;
    }

    private static UI_Activity BuildActivities(UIManage hub)
    {
        // The view starts hidden. Tests set it active after loading goals so that it fills itself
        // from them.
        hub.activityView = UI("activities", null, false);
        Transform view = hub.activityView.transform;
        UI_Activity activity = hub.activityView.AddComponent<UI_Activity>();
        // buttonList and contentList are the parents that tabs and rows are added to. Tests read
        // them with GetComponentsInChildren.
        activity.buttonList = (RectTransform)Add<VerticalLayoutGroup>(view).transform;
        activity.contentList = (RectTransform)Add<VerticalLayoutGroup>(view).transform;
        activity.activityDescription = Label(view);
        // Templates sit under an inactive parent, so they never count among the active tabs and
        // rows.
        Transform templates = UI("templates", null, false).transform;
        // The tab template carries a chosen and a not-chosen sprite. Names reads these sprites to
        // show which tab is selected.
        UI_ActivityPageButton tab = Add<UI_ActivityPageButton>(templates);
        tab.ButtonText = Label(tab.transform);
        tab.buttonImage = tab.gameObject.AddComponent<Image>();
        tab.buttonImageChoosen = Art("chosen");
        tab.buttonImageNotChoosen = Art("notChosen");
        tab.gameObject.AddComponent<LayoutElement>();
        activity.pageButtonEntity = tab;
        // The row template has plain Text for progress and rewards, and Translatable labels for
        // the goal and the claim state, read with TextOf.
        UI_ActivityContent row = Add<UI_ActivityContent>(templates);
        row.ProgressText = Add<Text>(row.transform);
        row.rewards = Add<Text>(row.transform);
        row.goalText = Label(row.transform);
        row.claimText = Label(row.transform);
        row.claimButton = Add<Button>(row.transform);
        row.gameObject.AddComponent<LayoutElement>();
        activity.activityContentEntity = row;
        return activity;
    }

    private static UI_CheckpointsReady BuildReady(UIManage hub)
    {
        // A 1920 by 1080 canvas and a camera tagged MainCamera. Unity finds Camera.main through
        // that tag.
        GameObject canvas = UI("Canvas");
        canvas.AddComponent<CanvasScaler>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        GameObject camera = new GameObject("camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // The ready view starts hidden. Tests set it up first and activate it afterwards.
        GameObject go = UI("ready", canvas.transform, false);
        hub.checkPointsReadyView = go;
        Transform t = go.transform;
        UI_CheckpointsReady ready = go.AddComponent<UI_CheckpointsReady>();
        // The showcase has holders for the hero, mount and pet, plus the boss model and boss card
        // parts.
        UI_CheckpointsReady_ShowHero show = Add<UI_CheckpointsReady_ShowHero>(t);
        show.heroRoot = UI("hero", show.transform);
        show.heroShow = show.heroRoot.AddComponent<BagShowModelManage>();
        show.heroShow.heroModel = UI("heroModel", show.heroRoot.transform);
        show.heroShow.mountModel = UI("mountModel", show.heroRoot.transform);
        show.heroShow.petModel = UI("petModel", show.heroRoot.transform);
        show.bossRoot = UI("boss", show.transform);
        show.bossModelHolder = UI("bossModel", show.bossRoot.transform).transform;
        show.bossCardImages = Many<Image>(show.bossRoot.transform, 3);
        show.bossCardsRoot = UI("bossCards", show.transform);
        // showHero and consumablesGroup are private, so they are set through reflection with
        // SetField.
        SetField(ready, "showHero", show);
        SetField(ready, "consumablesGroup", UI("consumables", t).transform);

        ready.levelMsgView = UI("levelMsg", t);
        ready.levelMsgTitle = Add<Text>(t);
        ready.starTargets = Enumerable.Range(0, 3).Select(i => Add<Text>(UI("goal", ready.levelMsgView.transform).transform)).ToArray();
        ready.starImages = Many<Image>(ready.levelMsgView.transform, 3);
        // Index 0 is the lit star and index 1 the unlit one, which gives the "on on off" pattern
        // for two stars.
        ready.starSprites = new[] { Art("on"), Art("off") };
        ready.playCost = Add<Text>(t);
        ready.beginBtnIcon = Add<Image>(t);
        ready.beginBtnObj = UI("begin", t);
        ready.tryBtnObj = UI("try", t);
        ready.confirmBtnObj = UI("confirm", t);
        ready.changeModelBtnObj = UI("changeModel", t);

        // The card template lives under an inactive parent. Its new and equipped signs are the
        // objects the bag tests check.
        CardUI card = Add<CardUI>(UI("cardTemplate", null, false).transform);
        card.isNewSign = UI("new", card.transform);
        card.equipSign = UI("equipped", card.transform);
        card.gameObject.AddComponent<UIFadOutEntity>();
        ready.cardPrefab = card.gameObject;
        ready.cardmask = UI("cardMask", t, false);
        ready.bagPageButtons = Many<Image>(t, 3).Select(i => i.gameObject).ToArray();
        // Each bag tab gets an "on" child first and an "off" child second. The wrap test checks
        // child 0.
        foreach (GameObject tab in ready.bagPageButtons)
        {
            UI("on", tab.transform);
            UI("off", tab.transform);
        }
        // Tab sprites: index 0 is the unselected tab and index 1 the selected one.
        ready.bagPageButtonSprite = new[] { Art("tabOff"), Art("tabOn") };
        ready.bagScrollrect = Add<ScrollRect>(t);
        ((RectTransform)ready.bagScrollrect.transform).sizeDelta = new Vector2(800, 400);
        // Three grid pages under the scroll rect, one for each card slot type. Card counts and
        // active states are read from these.
        ready.cardList = Many<GridLayoutGroup>(ready.bagScrollrect.transform, 3).Select(g => (RectTransform)g.transform).ToArray();
        ready.bagDepot = UI("depot", t).transform;
        ready.selectCardObj = UI("cardPopup", t, false);
        UI("placeholder", UI("cardUI", ready.selectCardObj.transform).transform);
        ready.InfoBtnText = Add<Text>(t);
        ready.euqipBtnText = Add<Text>(t);
        ready.hasNewCardSign = Many<Image>(t, 3);

        // Ranking parts of the ready screen: the top list's rows, a row template for the player's
        // own rank and one for the top ranks, and medal sprites in rank order.
        ready.endlessBgMaskImage = UI("rankMask", t);
        ready.endlessRankView = UI("ranking", t);
        ready.TopRankListRect = (RectTransform)UI("rows", ready.endlessRankView.transform).transform;
        ready.myRank = RankRow();
        ready.TopRank = RankRow();
        ready.TopRankSprite = new[] { Art("gold"), Art("silver"), Art("bronze") };
        ready.classicOpenAllList = UI("classicAll", t);
        ready.matchOpenAllList = UI("matchAll", t);
        return ready;
    }

    private static UI_EndlessRankItem RankRow()
    {
        // The template sits under an inactive parent, so only rows copied into a list are found as
        // active.
        UI_EndlessRankItem row = Add<UI_EndlessRankItem>(UI("rankTemplate", null, false).transform);
        row.rankText = Add<Text>(row.transform);
        row.nameText = Add<Text>(row.transform);
        row.medalImage = Add<Image>(row.transform);
        return row;
    }

    private static UI_EndlessRankView BuildRankView(UIManage hub)
    {
        hub.endlessRankView = UI("fullRanking", null, false);
        UI_EndlessRankView view = hub.endlessRankView.AddComponent<UI_EndlessRankView>();
        // The full ranking's row template is the only one with a highlight child; the player's own
        // row turns it on.
        view.rankList = UI("rows", view.transform).transform;
        view.rankItemPrefab = RankRow();
        view.rankItemPrefab.highlightObject = UI("mine", view.rankItemPrefab.transform);
        view.topRankSprite = new[] { Art("gold"), Art("silver"), Art("bronze") };
        return view;
    }

    /// <summary>The ready screen opened (as for PvP) on a bag of two pets, a weapon and a mount.</summary>
    private UI_CheckpointsReady OpenBag(UIManage hub)
    {
        // The profile is loaded before BuildReady, so the bag is built from these cards when the
        // view is activated.
        Load(BagProfile);
        UI_CheckpointsReady ready = BuildReady(hub);
        // SetPVPInfo puts the ready screen in the mode that shows the card bag.
        ready.SetPVPInfo();
        ready.gameObject.SetActive(true);
        return ready;
    }

    /// <summary>The weapon the hero model's skeleton shows ("" for none).</summary>
    private static string WeaponOnModel(UI_CheckpointsReady ready)
    {
        // Reads the weapon from the hero holder of the ready screen's showcase.
        return WeaponOn(ready.GetComponentInChildren<BagShowModelManage>().heroModel);
    }

    /// <summary>The showcase's holders for the hero, mount and pet, as on the ready screen.</summary>
    private static BagShowModelManage ShowModels()
    {
        // Holders with the same names and roles as the showcase BuildReady makes.
        BagShowModelManage show = UI("showcase").AddComponent<BagShowModelManage>();
        show.heroModel = UI("heroModel", show.transform);
        show.mountModel = UI("mountModel", show.transform);
        show.petModel = UI("petModel", show.transform);
        return show;
    }

    /// <summary>The weapon the model under the holder shows ("" for none).</summary>
    private static string WeaponOn(GameObject holder)
    {
        // Includes inactive objects, because a hero may be hidden while a mount is shown. A slot
        // with no attachment gives "".
        Spine.Attachment weapon = holder.GetComponentInChildren<CustomizationItemHandler>(true).skeletonRenderer.skeleton.FindSlot("weapon").Attachment;
        return weapon == null ? "" : weapon.Name;
    }

    /// <summary>The level map, shown at once (normal, first scene).</summary>
    private static UI_ChooseLevel BuildMap(UIManage hub, UI_CheckpointsReady ready)
    {
        // The map is made inactive and its fields are filled before activation. Unity runs
        // OnEnable only when the object is activated, so the fields are set by the time the map
        // builds its levels.
        UI_ChooseLevel map = UI("map", null, false).AddComponent<UI_ChooseLevel>();
        map.checkpointsReady = ready;
        map.levelList = UI("levels", map.transform).transform;
        // The prefab is the holder object around a template button, kept under an inactive parent.
        map.levelBtnPrefab = BuildLevelButton(map, UI("templates", null, false).transform).transform.parent.gameObject;
        map.levelBgs = new[] { Art("bgNormal"), Art("bgHard") };
        map.levelNumbers = new[] { Art("1"), Art("2"), Art("3") };
        hub.chooseLevelScript = map;
        map.gameObject.SetActive(true);
        return map;
    }

    /// <summary>
    /// With no parent given, the button goes under the map itself, as the per-test buttons do.
    /// </summary>
    private static SelectLevelBtn BuildLevelButton(UI_ChooseLevel map, Transform parent = null)
    {
        SelectLevelBtn button = Add<SelectLevelBtn>(UI("holder", parent ?? map.transform).transform);
        Transform b = button.transform;
        button.generalImg = Add<Image>(b);
        button.bossImg = Add<Image>(b);
        button.levelNumber = Add<Image>(b);
        button.bossOn = Add<Image>(b);
        button.star = Many<Image>(UI("stars", b).transform, 3);
        // Every star starts as starOn, so a star that shows starOff must have been switched by
        // SetView.
        foreach (Image star in button.star)
        {
            star.sprite = Art("starOn");
        }
        button.starOff = Art("starOff");
        // The reward card sits inside its own holder. Tests check the holder's active state to see
        // whether a first reward is shown.
        button.rewardCard = Add<Image>(UI("reward", b).transform);
        button.rewardCard.gameObject.AddComponent<Animator>();
        button.allowGetFirstRewardPraticle = UI("sparkle", b);
        button.chooseScript = map;
        button.animator = button.gameObject.AddComponent<Animator>();
        // Two empty controller slots, which the shown tests only need to exist.
        button.animationControllers = new RuntimeAnimatorController[2];
        button.nowUseBtn = Add<Button>(b);
        return button;
    }

    private static UI_promptBox BuildPrompt(UIManage hub)
    {
        // The prompt is built active, filled and then hidden at the end, so a test can see a Show
        // call make it visible.
        UI_promptBox box = Add<UI_promptBox>(null);
        Transform t = box.transform;
        box.promptBox = box.gameObject;
        box.resourceObjects = UI("cost", t);
        box.resourceIcon = Add<Image>(box.resourceObjects.transform);
        box.resourceAmount = Add<Text>(box.resourceObjects.transform);
        box.tittle = Label(t);
        box.context = Label(t);
        box.btn = Add<Button>(t);
        box.btnStr = Label(box.btn.transform);
        // The backup button appears only on cost prompts, as CostPromptPaysMissingCoinsWithGems
        // shows.
        box.btn_backup = Add<Button>(t);
        hub.promptBoxScript = box;
        box.gameObject.SetActive(false);
        return box;
    }

    private static SelectBoss BuildBossPicker(UIManage hub)
    {
        hub.selectBossView = UI("selectBoss", null, false);
        Transform t = hub.selectBossView.transform;
        SelectBoss picker = hub.selectBossView.AddComponent<SelectBoss>();
        picker.bossList = UI("bosses", t);
        picker.content = Add<ScrollRect>(t);
        // The boss card template sits under an inactive parent. Each card has five stars, a lock
        // and an equipped sign.
        BossCard card = Add<BossCard>(UI("bossTemplate", null, false).transform);
        card.bossName = Add<Text>(card.transform);
        card.stars = Many<Image>(card.transform, 5);
        card.starSprites = new[] { Art("off"), Art("on") };
        card.fragsText = Add<Text>(card.transform);
        card.lockObject = UI("lock", card.transform);
        card.equipSign = UI("equipped", card.transform);
        card.button = card.gameObject.AddComponent<Button>();
        picker.bossItem = card.gameObject;
        // Empty arrays, so the picker's hide loops have nothing to hide.
        picker.ShowUpLevelHideObjs = new GameObject[0];
        picker.maxLvHideObj = new GameObject[0];
        picker.lvUpView = UI("upgrade", t, false);
        Transform up = picker.lvUpView.transform;
        picker.bossName = Add<Text>(up);
        picker.modelTransform = UI("model", up).transform;
        picker.maxLvDesc = Add<Text>(up);
        picker.stars = Many<Image>(up, 5);
        picker.starSprites = new[] { Art("off"), Art("on") };
        picker.descs = Many<Text>(up, 3);
        picker.upDescs = Many<Text>(up, 3);
        picker.prices = Many<Image>(up, 2);
        picker.priceAmounts = Many<Text>(up, 2);
        picker.upLvBtn = Add<Button>(up);
        return picker;
    }

    /// <summary>The boss picker opened with "change boss" from the ready screen in boss-card mode.</summary>
    private static SelectBoss OpenBossPicker(UIManage hub, out UI_CheckpointsReady_ShowHero show)
    {
        UI_CheckpointsReady ready = BuildReady(hub);
        // SetEquipCard puts the ready screen in the mode that has a change-boss action.
        ready.SetEquipCard();
        ready.gameObject.SetActive(true);
        SelectBoss picker = BuildBossPicker(hub);
        ready.ChangeBoss();
        // Requests sent while the screen opened are cleared, so the upgrade tests see only their
        // own requests.
        GameServer.ClearReceivedRequests();
        show = ready.GetComponentInChildren<UI_CheckpointsReady_ShowHero>();
        return picker;
    }

    private static MailItem BuildMailRow()
    {
        MailItem row = Add<MailItem>(null);
        // The attachment template sits under an inactive parent, with an Image and a Text that the
        // tests read from each copy.
        row.attachmentObj = UI("attachment", UI("attachmentTemplate", row.transform, false).transform);
        Add<Image>(row.attachmentObj.transform);
        Add<Text>(row.attachmentObj.transform);
        row.attachementParent = Add<GridLayoutGroup>(row.transform);
        row.mailIcon = Add<Image>(row.transform);
        row.mailTitle = Add<Text>(row.transform);
        row.mailContent = Add<Text>(row.transform);
        row.getBtn = Add<Button>(row.transform);
        return row;
    }

    private static NewCardsSequence BuildSequence()
    {
        // The sequence starts hidden. Its continue button is also hidden until every card is open.
        GameObject go = UI("sequence", null, false);
        NewCardsSequence sequence = go.AddComponent<NewCardsSequence>();
        sequence.camShake = new GameObject("camera").AddComponent<CameraShakeController>();
        GameObject front = UI("front", null, false), backSide = UI("back", null, false), prefabs = UI("cardPrefabs", null, false);
        front.AddComponent<BasicCardInfo>();
        CardPrefabsList list = prefabs.AddComponent<CardPrefabsList>();
        // Common, rare and epic cards all share one front and one back object.
        list.cardPrefabs = new[] { CardDefinition.CardType.Common, CardDefinition.CardType.Rare, CardDefinition.CardType.Epic }
            .Select(type => new CardPrefabsList.CardPrefab { cardType = type, cardFrontSide = front, cardBackSide = backSide }).ToArray();
        prefabs.SetActive(true);
        sequence.cardPrefabs = list;
        // Three stone prototypes. The test's cards should only ever use the common, rare and epic
        // one.
        sequence.unopenedCardPrototypeCommonRareEpic = Stone("stoneCommonRareEpic");
        sequence.unopenedCardPrototypeLegendary = Stone("stoneLegendary");
        sequence.unopenedCardPrototypeUltimate = Stone("stoneUltimate");
        sequence.cardPositionOneOrThreeCards = Enumerable.Range(0, 3).Select(i => UI("slot", go.transform).transform).ToArray();
        sequence.cardPositionTwoCards = Enumerable.Range(0, 2).Select(i => UI("pairSlot", go.transform).transform).ToArray();
        GameObject next = UI("continue", go.transform);
        next.AddComponent<Button>();
        sequence.continueButton = next.AddComponent<BasicUIButton>();
        next.SetActive(false);
        return sequence;
    }

    private static UnopenedCard Stone(string name)
    {
        UnopenedCard stone = Add<UnopenedCard>(null, name);
        stone.CardFront = UI("cardFront", stone.transform);
        stone.CardFront.AddComponent<BasicCardInfo>();
        stone.stone = UI("stone", stone.transform);
        // Opening takes 0.2 seconds, which the card test covers by waiting 0.3 seconds.
        stone.openTime = 0.2f;
        // The prototype is hidden, so only its copies are found as active stones.
        stone.gameObject.SetActive(false);
        return stone;
    }

    // ---- small helpers ----

    private static GameObject UI(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Adding a RectTransform replaces the plain Transform, as every UI element needs.
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            // Passing false keeps the new object's local position and scale unchanged under the
            // parent.
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(Transform parent, string name = null) where T : Component
    {
        // The object is named after the component type unless a name is given, as Stone does.
        return UI(name ?? typeof(T).Name, parent).AddComponent<T>();
    }

    private static T[] Many<T>(Transform parent, int count) where T : Component
    {
        // Each call makes a separate child of the parent, in order, so indexes match creation
        // order.
        return Enumerable.Range(0, count).Select(i => Add<T>(parent)).ToArray();
    }

    private static Translatable Label(Transform parent)
    {
        // Label puts a Translatable on a Text, and TextOf reads that Text back. Tests compare what
        // ends up in it with translation keys.
        return Add<Text>(parent).gameObject.AddComponent<Translatable>();
    }

    private static string TextOf(Component label)
    {
        return label.GetComponent<Text>().text;
    }

    private static string Names(IEnumerable<Image> images)
    {
        // Joins the sprite names with spaces. An image with no sprite throws a
        // NullReferenceException here.
        return string.Join(" ", images.Select(i => i.sprite.name));
    }

    /// <summary>A blank sprite named after the last part of its path, as the engine stand-in loads missing art.</summary>
    private static Sprite Art(string name)
    {
        // Looked up under "test/". Tests compare the sprite's name with the name passed here.
        return Resources.Load<Sprite>("test/" + name);
    }

    private static void SetField(object target, string name, object value)
    {
        // Looks up a private instance field by name. A wrong name gives a null FieldInfo and
        // throws.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private void Load(string json)
    {
        // Parses the JSON and loads it into this test's GameState.
        state.LoadDataFromJson(JSONObject.Parse(json));
    }

    private void LoadGoals(string array)
    {
        // The array is wrapped in a "goals" object so the JSON parser can read it and return it as
        // an array.
        state.ActivityHandle.LoadDataFromJson(JSONObject.Parse("{\"goals\":" + array + "}").GetArray("goals"));
    }

    private static void Answers(string path, string json)
    {
        // Each call replaces the folder, so only the latest reply is available. A test that needs
        // a second reply must call Answers again.
        GameServer.ResponseFolder = TestSetup.ServerFolder((path, json));
        // The request log is cleared too, so earlier failed requests do not count.
        GameServer.ClearReceivedRequests();
    }

    private static ServerRequest OnlyRequest(string path)
    {
        // Fails unless exactly one request was received, then checks its path.
        ServerRequest request = Assert.Single(GameServer.ReceivedRequests);
        Assert.Equal(path, request.Path);
        return request;
    }
}
