/*
 * Runs the pre-battle screen for PVE missions, PVP, endless (classic) runs, matches and boss-card
 * practice, and manages the three-page card bag shown on it. One of the Set*Info or SetEquipCard
 * methods runs first and sets the game mode, viewType and cardShowModel. OnEnable then reads those
 * fields to pick the hero display and buttons, computes the scroll edges and builds the bag.
 * InitBag sorts owned cards into pet, item and mount lists. SetCardList fills the page containers
 * with CardUI objects, reusing ones parked under bagDepot. Clicking a card scrolls it into view
 * and opens the selection popup, EquipCard sends the new selection through cardUpLvHandle, and
 * disabling or closing the screen parks every card back in bagDepot for the next build.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Stores;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Scene singleton for the ready screen. As a pointer-down handler, any press that reaches it
/// closes the single-card popup.
/// </summary>
public class UI_CheckpointsReady : SceneSingletonRequireExisting<UI_CheckpointsReady>, IPointerDownHandler
{
    /// <summary>
    /// Template cloned when more consumables need a slot than consumableItems already holds.
    /// </summary>
    [SerializeField] private UI_CheckpointsReady_SetItem consumablePrefab;
    [SerializeField] private RectTransform consumablesGroup;
    /// <summary>
    /// Vertical anchored offset given to consumablesGroup in PVE mode; PVP mode resets it to zero.
    /// </summary>
    [SerializeField] private int GroupMove;
    /// <summary>
    /// Hero preview; OnEnable chooses between the player display and the boss display, and
    /// EquipCardCallback refreshes it.
    /// </summary>
    [SerializeField] private UI_CheckpointsReady_ShowHero showHero;

    //传入的数据
    int nowDifficult;
    /// <summary>
    /// nowDifficult, nowMap and nowChooseLevel are copied from pveHandler.SelectLevel indices 0, 1
    /// and 2 in SetLevelInfo, and SetStarTarget reads them.
    /// </summary>
    int nowMap;
    int nowChooseLevel;
    UI_CheckpointsReady_SetItem consumablePanel;
    /// <summary>
    /// Consumable slots, only ever appended to, so later builds reuse the existing ones by index.
    /// </summary>
    List<UI_CheckpointsReady_SetItem> consumableItems = new List<UI_CheckpointsReady_SetItem>();
    /// <summary>
    /// Set by CardOnClick and read by EquipCard, ShowCardMsg and EquipCardCallback, so it must hold
    /// the card the popup is showing.
    /// </summary>
    string selectCardId;//选中的卡牌ID
    /// <summary>
    /// Card that EquipCard pushed out of the same slot; reset to null on every call so
    /// EquipCardCallback refreshes only a card replaced by this action.
    /// </summary>
    string oldEquipId;//旧装备卡牌
    /// <summary>
    /// Chooses whether EquipCard unequips or equips, and whether the popup button reads unequip or
    /// equip.
    /// </summary>
    bool selectCardIsEquip;//是否选中已装配的卡

    //---------------------------------给外界调用的方法（获取界面信息的方法）
    public UnityEngine.GameObject LevelStarObj;
    [Header("关卡信息页")]
    public UnityEngine.GameObject levelMsgView;
    public UnityEngine.UI.Text levelMsgTitle;
    /// <summary>
    /// starTargets, starImages and the hierarchy under them are indexed 0 to 2, so each array needs
    /// at least three entries; starSprites index 0 is an earned star and index 1 an empty one.
    /// </summary>
    public UnityEngine.UI.Text[] starTargets;
    public UnityEngine.UI.Image[] starImages;
    public UnityEngine.Sprite[] starSprites;
    public UnityEngine.UI.Text playCost;
    public UnityEngine.UI.Image playCostIcon;

    /// <summary>
    /// Raised at the end of every EquipCardCallback, after the card states and hero preview are
    /// refreshed.
    /// </summary>
    public event EquipCardSuccessEvent EquipCardSuccessListener;
    public delegate void EquipCardSuccessEvent();//关闭备战界面时用

    public enum ViewType { ready = 0, equipCard = 1 }
    /// <summary>
    /// Puts the screen into boss-card mode: with cardShowModel false, OnEnable shows the boss and
    /// the try, confirm and change-model buttons, and equipping goes to the boss selection.
    /// </summary>
    public void SetEquipCard()
    {
        viewType = ViewType.equipCard;
        cardShowModel = false;
        SetLevelInfoVisible(false, false);
        GameController.CurrentGameMode = GameController.GameMode.Practice;
        endlessRankView.SetActive(false);
        endlessBgMaskImage.SetActive(false);
    }
    /// <summary>
    /// PVE setup: reads the selected difficulty, map and level, registers the active mission and
    /// shows the level's stamina cost and star goals.
    /// </summary>
    public void SetLevelInfo()
    {
        viewType = ViewType.ready;
        cardShowModel = true;
        consumablesGroup.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, GroupMove, 0);
        nowMap = Singleton<GameState>.Instance.pveHandler.SelectLevel[1];
        nowDifficult = Singleton<GameState>.Instance.pveHandler.SelectLevel[0];
        nowChooseLevel = Singleton<GameState>.Instance.pveHandler.SelectLevel[2];
        GameController.CurrentGameMode = GameController.GameMode.Mission;
        Singleton<GameState>.Instance.MissionStatus.InstantiateActiveMission(nowMap, nowChooseLevel, (LevelDifficulty)nowDifficult);
        //引导回调
        Singleton<CustomSequenceManager>.Instance.CustomSequenceEventOccurred("TE_IntoCheckpointReady");

        // GetLevelData takes map, level, difficulty in that order, which is SelectLevel indices 1,
        // 2, 0 and matches the nowMap, nowChooseLevel, nowDifficult call in SetStarTarget.
        playCost.text = GameDatas.levels.GetLevelData(Singleton<GameState>.Instance.pveHandler.SelectLevel[1], Singleton<GameState>.Instance.pveHandler.SelectLevel[2], Singleton<GameState>.Instance.pveHandler.SelectLevel[0]).体力消耗.ToString();

        // Also activates this object and decides whether the star panel and title are visible.
        SetStarTarget();
        endlessRankView.SetActive(false);
        endlessBgMaskImage.SetActive(false);
        analyticsName = "ready_PVE_";
    }
    /// <summary>
    /// PVP setup: hides the level panels, puts the consumables group back at zero and shows the PVP
    /// heart cost.
    /// </summary>
    public void SetPVPInfo()
    {
        viewType = ViewType.ready;
        cardShowModel = true;
        SetLevelInfoVisible(false, false);
        consumablesGroup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        GameController.CurrentGameMode = GameController.GameMode.Compete;
        //引导回调
        Singleton<CustomSequenceManager>.Instance.CustomSequenceEventOccurred("TE_IntoCheckpointReady");
        playCost.text = GameDatas.configs.HeartCost_PVP.ToString();
        endlessRankView.SetActive(false);
        endlessBgMaskImage.SetActive(false);
        analyticsName = "ready_PVP_";
    }
    /// <summary>
    /// Endless setup: rebuilds the rank list with the player's own row first, followed by one row
    /// per top entry.
    /// </summary>
    public void SetEndlessInfo()
    {
        viewType = ViewType.ready;
        cardShowModel = true;
        SetLevelInfoVisible(false, false);

        // Destroy only takes effect at the end of the frame, so each GetComponentsInChildren call
        // returns the same items and the loop removes every old row.
        for (int i = 0; i < TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>().Length; i++)
        {
            Destroy(TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>()[i].gameObject);
        }
        int myRank = Singleton<GameState>.Instance.classicHandler.myRank;
        var top3 = Singleton<GameState>.Instance.classicHandler.endlessRankTop;

        var myRankObj = GameObject.Instantiate(this.myRank.gameObject);
        myRankObj.transform.SetParent(TopRankListRect);
        myRankObj.transform.ResetLocalTransform();
        // Only ranks 1 to 3 get a medal sprite: rank 2 uses TopRankSprite[1], while rank 0 or 4
        // and above get null.
        myRankObj.GetComponent<UI_EndlessRankItem>().SetView(Singleton<GameState>.Instance.classicHandler.userRankEntry, myRank > 0 && myRank < 4 ? TopRankSprite[myRank - 1] : null, myRank, false);

        // TopRankSprite needs at least as many entries as top3 has rows, because row i uses sprite
        // i.
        for (int i = 0; i < top3.Length; i++)
        {
            var top = GameObject.Instantiate(TopRank.gameObject);
            top.transform.SetParent(TopRankListRect);
            top.transform.ResetLocalTransform();
            top.GetComponent<UI_EndlessRankItem>().SetView(top3[i], TopRankSprite[i], i + 1, false);
        }

        endlessRankView.SetActive(true);
        endlessBgMaskImage.SetActive(true);
        classicOpenAllList.SetActive(true);
        matchOpenAllList.SetActive(false);
        GameController.CurrentGameMode = GameController.GameMode.Classic;
        playCost.text = GameDatas.configs.HeartCost_PVP.ToString();

        //引导回调
        Singleton<CustomSequenceManager>.Instance.CustomSequenceEventOccurred("TE_IntoClassicReady");
        analyticsName = "ready_ENDLESS_";
	}

    /// <summary>
    /// Plays the portal fade, then hides the image.
    /// </summary>
    public void ShowEndlessModeOpenAnimation()
    {
        StartCoroutine(OpenEndlessReady());
    }

    /// <summary>
    /// Alpha starts at 1 and drops by 5 times deltaTime each frame, so the fade lasts about 0.2 s,
    /// roughly 12 frames at 60 fps. It is set to exactly 0 afterwards because the last step can
    /// overshoot below zero.
    /// </summary>
    IEnumerator OpenEndlessReady()
    {
        Debug.Log("OpenEndlessReady");
        openEndlessImage.gameObject.SetActive(true);

        float t = 1;
        while (t > 0)
        {
            t -= Time.deltaTime * 5;
            openEndlessImage.color = new Color(1, 1, 1, t);
            yield return null;
        }
        openEndlessImage.color = new Color(1, 1, 1, 0);
        openEndlessImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Match setup: same rank-list rebuild as SetEndlessInfo but from matchHandler. The begin
    /// button shows the match's ticket currency and price; InitBtnView skips its heart icon in
    /// Match mode, so that sprite stays.
    /// </summary>
    public void SetMatchInfo(MatchType type)
    {
        viewType = ViewType.ready;
        cardShowModel = true;
        SetLevelInfoVisible(false, false);

        for (int i = 0; i < TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>().Length; i++)
        {
            Destroy(TopRankListRect.GetComponentsInChildren<UI_EndlessRankItem>()[i].gameObject);
        }
        int myRank = Singleton<GameState>.Instance.matchHandler.myRank;
        var top3 = Singleton<GameState>.Instance.matchHandler.RankTopThree;

        var myRankObj = GameObject.Instantiate(this.myRank.gameObject);
        myRankObj.transform.SetParent(TopRankListRect);
        myRankObj.transform.ResetLocalTransform();
        myRankObj.GetComponent<UI_EndlessRankItem>().SetView(Singleton<GameState>.Instance.matchHandler.userRankEntry, myRank > 0 && myRank < 4 ? TopRankSprite[myRank - 1] : null, myRank, false);

        for (int i = 0; i < top3.Length; i++)
        {
            var top = GameObject.Instantiate(TopRank.gameObject);
            top.transform.SetParent(TopRankListRect);
            top.transform.ResetLocalTransform();
            top.GetComponent<UI_EndlessRankItem>().SetView(top3[i], TopRankSprite[i], i + 1, false);
        }

        endlessRankView.SetActive(true);
        endlessBgMaskImage.SetActive(true);
        classicOpenAllList.SetActive(false);
        matchOpenAllList.SetActive(true);
        GameController.CurrentGameMode = GameController.GameMode.Match;

        var matchData = GameDatas.matches.GetMatchData(type);
        beginBtnIcon.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetCurrencySprite(matchData.ticketType);
        playCost.text = matchData.ticketPrice.ToString();
        analyticsName = "ready_MATCH_";
    }
    //星级任务设置
    public void SetStarTarget()
    {
        this.gameObject.SetActive(true);
        LevelData data = GameDatas.levels.GetLevelData(nowMap, nowChooseLevel, nowDifficult);
        string txLevelType = Utility.GetLevelLocalizationId(data.类型,data.事件);
        var curLevels = Singleton<GameState>.Instance.pveHandler.GetSceneLevels(nowMap, nowDifficult);
        // Gives 0 stars when the scene has no level list or the chosen index is past its end; for
        // example, level index 4 with 3 recorded levels shows no stars.
        int curStar = curLevels == null ? 0 : nowChooseLevel + 1 > curLevels.Count ? 0 : curLevels[nowChooseLevel].stars;

        for (int i = 0; i < 3; i++)
        {
            // Star i is lit when the earned count exceeds i, so 2 stars lights images 0 and 1.
            starImages[i].sprite = starSprites[curStar > i ? 0 : 1];
        }

        if (data.类型 != LevelType.Boss)
        {
            // Difficulty 0 is labelled Normal; any other value is labelled Hard.
            string diffuTranslation = Translatable.GetTranslation(nowDifficult == 0 ? "UI.LevelDifficulty.Normal" : "UI.LevelDifficulty.Hard");
            // Map and level are zero-based internally and shown one-based, so map 0 level 4 reads
            // as 1 and 5.
            string[] parmsTitle = { diffuTranslation, (nowMap + 1).ToString(), (nowChooseLevel + 1).ToString() };
            levelMsgTitle.text = Translatable.GetTranslationWithParameters("UI.LevelStarTarget.Title", parmsTitle);
            for (int i = 0; i < 3; i++)
            {
                starTargets[i].text = Translatable.GetTranslationWithParameter(txLevelType, data.目标[i]);
            }
            StopCoroutine(SetStarTargetBg());
            // Background widths are set a frame later in SetStarTargetBg, after the new texts have
            // been laid out.
            StartCoroutine(SetStarTargetBg());
            SetLevelInfoVisible(true, true);
        }
        else
        {
            // Boss levels show tries left as max minus used; for example, 3 per day with 1 used
            // shows 2 of 3.
            int count = Singleton<GameState>.Instance.pveHandler.GetLevelCurrentDailyTimes(nowDifficult, nowMap, nowChooseLevel);
            int max = GameDatas.levels.GetLevelData(nowMap, nowChooseLevel, nowDifficult).每日次数;
            levelMsgTitle.text = Translatable.GetTranslationWithParameters("UI.LevelBossTarget.Title", new object[] { max - count, max });
            SetLevelInfoVisible(false, true);
        }
    }

    /// <summary>
    /// Waits one frame for the text rects to take their new sizes, then makes each goal's parent 70
    /// units wider than its text.
    /// </summary>
    private IEnumerator SetStarTargetBg()
    {
        yield return null;
        for (int i = 0; i < 3; i++)
        {
            starTargets[i].rectTransform.parent.GetComponent<RectTransform>().sizeDelta = starTargets[i].rectTransform.sizeDelta + new Vector2(70, 0);
        }
    }

    public void CloseLevelMsgView()
    {
        SetLevelInfoVisible(false, false);
    }

    /// <summary>
    /// showStars toggles the whole level panel, and showTitle toggles only the title text inside
    /// it.
    /// </summary>
    private void SetLevelInfoVisible(bool showStars, bool showTitle)
    {
        levelMsgView.SetActive(showStars);
        levelMsgTitle.gameObject.SetActive(showTitle);
    }
    /// <summary>
    /// Runs on each activation: only equipCard mode with cardShowModel false shows the boss model;
    /// every other case resets the hero display.
    /// </summary>
    void OnEnable()
    {
        switch (viewType)
        {
            case ViewType.ready:
                showHero.SetAll(false, false);
                break;
            case ViewType.equipCard:
                if (cardShowModel)
                {
                    showHero.SetAll(false, false);
                }
                else
                {
                    showHero.SetBossAll();
                }
                break;
        }

        // The scroll edges and canvasScaler are set here before the bag is built. TryMoveCard
        // depends on them.
        InitScrollPosition();
        InitBtnView();
        InitBag();
        // Back button now calls Close, and Close unregisters it.
        SceneSingleton<BackButtonManager>.Instance.SetBackButtonAction(Close);
    }

    //卡牌列表移动逻辑
    public void OnScrollRectEndDrag()
    {
        bool needPageChange = false;
        bool leftOrRight = true;//true为左 false为右

        if (bagScrollrect.content.anchoredPosition.x > 150)
        {
            needPageChange = true;
            leftOrRight = true;
        }
        else if (bagScrollrect.content.sizeDelta.x < bagScrollrect.GetComponent<RectTransform>().sizeDelta.x
           && bagScrollrect.content.anchoredPosition.x < -150)
        {
            needPageChange = true;
            leftOrRight = false;
        }
        else if (bagScrollrect.content.sizeDelta.x > bagScrollrect.GetComponent<RectTransform>().sizeDelta.x
           && bagScrollrect.content.anchoredPosition.x < bagScrollrect.GetComponent<RectTransform>().sizeDelta.x - (bagScrollrect.content.sizeDelta.x + 150))
        {
            needPageChange = true;
            leftOrRight = false;
        }

        if (!needPageChange)
        {
            return;
        }
        bagScrollrect.enabled = false;

        int oldPageId = nowPage;
        // Moving left from page 0 goes to 2, and moving right from page 2 goes to 0.
        nowPage = leftOrRight ? (nowPage - 1 >= 0 ? nowPage - 1 : 2) : (nowPage + 1 <= 2 ? nowPage + 1 : 0);
        bagScrollrect.content = cardList[nowPage];
        bagScrollrect.content.gameObject.SetActive(true);
        // The new page starts one of its own widths to the side: negative x when going to the
        // previous page, positive when going to the next.
        bagScrollrect.content.anchoredPosition = new Vector2(bagScrollrect.content.sizeDelta.x * (leftOrRight ? -1 : 1), 0);
        RefreshBagTopBtn();

        bagScrollrect.enabled = true;

        // The old page is animated away and deactivated while the new one is already scrollable.
        StartCoroutine(HideOldPage(oldPageId, leftOrRight));


    }

    /// <summary>
    /// Slides the old page to the side and deactivates it once the tween has had its full time: 1 s
    /// leftward, 0.3 s rightward. With a view of 800 and an old page of 1200, the target local x is
    /// 1400 going left and -1600 going right.
    /// </summary>
    private IEnumerator HideOldPage(int oldPageId, bool leftOrRight)
    {
        float time = leftOrRight ? 1f : 0.3f;
        float bagScrollrectWidth = bagScrollrect.GetComponent<RectTransform>().sizeDelta.x;
        float oldCardListWidth = cardList[oldPageId].sizeDelta.x;

        float toPositionX = leftOrRight ? (bagScrollrectWidth + (oldCardListWidth) / 2) : (-oldCardListWidth - bagScrollrectWidth / 2);
        cardList[oldPageId].DOLocalMoveX(toPositionX, time);
        yield return new WaitForSeconds(time);
        cardList[oldPageId].gameObject.SetActive(false);
    }
    /// <summary>
    /// 按钮类型切换
    /// </summary>
    void InitBtnView()
    {
        beginBtnObj.SetActive(cardShowModel);
        tryBtnObj.SetActive(!cardShowModel);
        confirmBtnObj.SetActive(!cardShowModel);
        changeModelBtnObj.SetActive(!cardShowModel);
        if (cardShowModel && GameController.CurrentGameMode != GameController.GameMode.Match)
        {
            // Hearts icon for every player-card mode except Match, which keeps the ticket icon set
            // in SetMatchInfo.
            beginBtnIcon.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetResourceSprite(ResourceType.HEARTS);
        }
    }
    //镜头卡牌列表范围计算
    void InitScrollPosition()
    {
        // Looks up the object named "Canvas"; TryMoveCard also reads its width.
        canvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
        RectTransform rectTransform = bagScrollrect.GetComponent<RectTransform>();
        // viewWidth is the world-space width the orthographic camera shows, which is its height (2 *
        // orthographicSize) times the screen's aspect ratio.
        viewWidth = Screen.width * Camera.main.orthographicSize * 2 / Screen.height;
        // Converts the scroll view's right edge from canvas units to world x. An edge at half the
        // canvas width maps to viewWidth / 2, the right edge of the screen.
        cardScrollRightPosition = ((rectTransform.localPosition.x + rectTransform.sizeDelta.x / 2) / (canvasScaler.GetComponent<RectTransform>().sizeDelta.x / 2) * viewWidth) / 2;
        // Left edge uses the same conversion: with a canvas 1080 wide, viewWidth 10, and the
        // scroll view at x 0 with width 540, the right edge is 2.5 and the left edge -2.5.
        cardScrollLeftPosition = ((rectTransform.localPosition.x - rectTransform.sizeDelta.x / 2) / (canvasScaler.GetComponent<RectTransform>().sizeDelta.x / 2) * viewWidth) / 2;
    }
    //初始化消耗品
    void InitConsumables()
    {
        List<ConsumableDefinition> consumables = GameDatas.consumables.GetConsumables();
        if (UtilityFunctions.IsNull(consumables) || consumables.Count <= 0)
        {
            return;
        }
        GridLayoutGroup itemGroup = consumablesGroup.GetComponent<GridLayoutGroup>();
        if (!UtilityFunctions.IsNull(itemGroup))
        {
            Vector2 itemGroupCellSize = Vector2.zero;
            itemGroupCellSize.x = 3;
            itemGroupCellSize.y = ((consumables.Count - 1) / 3) + 1;  //便利店物品数    
            float itemGroupWidth = itemGroup.padding.left + itemGroup.padding.right + (itemGroup.spacing.x + itemGroup.cellSize.x) * itemGroupCellSize.x - itemGroup.spacing.x;
            float itemGroupHight = itemGroup.padding.top + itemGroup.padding.bottom + (itemGroup.spacing.y + itemGroup.cellSize.y) * itemGroupCellSize.y - itemGroup.spacing.y;
            consumablesGroup.sizeDelta = new Vector2(itemGroupWidth, itemGroupHight);
        }
        for (int i = 0; i < consumables.Count; i++)
        {
            ConsumableDefinition def = consumables[i];
            if (i < consumableItems.Count)
            {
                consumableItems[i].InitItem(def);
            }
            else
            {
                UI_CheckpointsReady_SetItem item = Instantiate(consumablePrefab);
                item.transform.SetParent(consumablesGroup.transform);
                item.transform.ResetLocalTransform();
                consumableItems.Add(item);
                item.InitItem(def);
            }
        }
    }
    /// <summary>
    /// Refreshes every slot created so far, and does nothing when there are none.
    /// </summary>
    public void RefreshConsumables()
    {
        foreach (var item in consumableItems)
        {
            item.RefreshItem();
        }
    }
    //-------------------------------------------卡包相关

    public UnityEngine.GameObject cardmask;
    public UnityEngine.GameObject cardPrefab;
    public UnityEngine.GameObject[] bagPageButtons;
    public UnityEngine.Sprite[] bagPageButtonSprite;
    /// <summary>
    /// Its content is swapped between cardList entries as the page changes.
    /// </summary>
    public UnityEngine.UI.ScrollRect bagScrollrect;
    /// <summary>
    /// Page containers indexed 0 pet, 1 item, 2 mount, matching allCards, bagPageButtons and
    /// hasNewCardSign.
    /// </summary>
    public UnityEngine.RectTransform[] cardList;
    /// <summary>
    /// Pool parent for CardUI objects between builds; SetCardList takes from it before
    /// instantiating new ones.
    /// </summary>
    public UnityEngine.Transform bagDepot;

    //装配单个卡牌
    public UnityEngine.GameObject selectCardObj;
    public UnityEngine.UI.Text InfoBtnText;
    public UnityEngine.UI.Button closeSelectCardObjBtn;
    public UnityEngine.UI.Text euqipBtnText;//是否装备
    public UnityEngine.UI.Image[] hasNewCardSign;
    [SerializeField, FMODUnity.EventRef]
    public string equipCardAudio;
    [SerializeField, FMODUnity.EventRef]
    public string unequipCardAudio;

    [SerializeField]
    public UnityEngine.GameObject beginBtnObj;
    [SerializeField]
    public UnityEngine.GameObject tryBtnObj;
    [SerializeField]
    public UnityEngine.GameObject confirmBtnObj;
    [SerializeField]
    public UnityEngine.GameObject changeModelBtnObj;
    [SerializeField]
    public UnityEngine.UI.Image beginBtnIcon;

    /// <summary>
    /// Rebuilt by InitBag as petCards, itemCards, mountCards in that order, so the index is the
    /// page number.
    /// </summary>
    List<List<string>> allCards = new List<List<string>>();//所有卡牌的集合
    [Header("bag")]
    List<string> petCards = new List<string>();
    List<string> itemCards = new List<string>();
    List<string> mountCards = new List<string>();
    /// <summary>
    /// Card id to its CardUI on the current build; used to refresh equip, upgrade and new-card
    /// state.
    /// </summary>
    Dictionary<string, CardUI> allCardDict = new Dictionary<string, CardUI>();
    private bool[] showHasNewCardSign;

    /// <summary>
    /// -1 means no page is shown yet, so RefreshBag skips hiding a previous page.
    /// </summary>
    private int nowPage = -1;
    /// <summary>
    /// Page most recently reported read by CardRead through ReadCardCallBack; -1 until a report
    /// arrives.
    /// </summary>
    private int readedCardListId = -1;
    private float cardScrollLeftPosition;
    private float cardScrollRightPosition;
    private CanvasScaler canvasScaler;
    private float viewWidth;

    private ViewType viewType;

    [Header("Top排行榜")]
    [SerializeField]
    public UnityEngine.GameObject endlessBgMaskImage;
    [SerializeField]
    public UnityEngine.UI.Image openEndlessImage;                   //传送门开启时间

    [SerializeField]
    public UnityEngine.GameObject endlessRankView;
    [SerializeField]
    public UI_EndlessRankItem myRank;
    [SerializeField]
    public UI_EndlessRankItem TopRank;
    [SerializeField]
    public RectTransform TopRankListRect;
    [SerializeField]
    public Sprite[] TopRankSprite;
    [SerializeField]
    public GameObject classicOpenAllList;
    [SerializeField]
    public GameObject matchOpenAllList;

    string analyticsName = "ready_";

    /// <summary>
    /// Rebuilds the bag from scratch on every enable. Cards without a definition, or with a slot
    /// other than pet, item or mount, are left out.
    /// </summary>
    public void InitBag()
    {
        nowPage = -1;
        readedCardListId = -1;
        petCards.Clear();
        itemCards.Clear();
        mountCards.Clear();
        allCards.Clear();
        allCardDict.Clear();

        foreach (var card in Singleton<GameState>.Instance.cardManage.GetAllCard())
        {
            string refID = card.cardId;
            CardDefinition carddef = CardDefinitions.GetDefinitionForCardId(refID);
            if (carddef == null)
            {
                continue;
            }
            switch (carddef.Slot)
            {//草原：宠物，大地：武器，森林：坐骑
                case CardDefinition.CardSlot.Pet:
                    petCards.Add(refID);
                    break;
                case CardDefinition.CardSlot.Item:
                    itemCards.Add(refID);
                    break;
                case CardDefinition.CardSlot.Mount:
                    mountCards.Add(refID);
                    break;
            }
        }
        allCards.Add(petCards);
        allCards.Add(itemCards);
        allCards.Add(mountCards);


        // A page's new-card sign is on when any of its cards has slot_open; the scan stops at the
        // first such card. An empty page stays false.
        showHasNewCardSign = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < allCards[i].Count; j++)
            {
                if (!showHasNewCardSign[i])
                {
                    showHasNewCardSign[i] = Singleton<GameState>.Instance.cardManage.GetCard(allCards[i][j]).slot_open;
                }
                if (showHasNewCardSign[i])
                {
                    break;
                }
            }
        }

        for (int i = 0; i < showHasNewCardSign.Length; i++)
        {
            hasNewCardSign[i].gameObject.SetActive(showHasNewCardSign[i]);
        }

        // nowPage was reset to -1 above, so RefreshBag(0) always runs its full switch to page 0.
        SetCardList();
        RefreshBag(0);
    }

    /// <summary>
    /// Recomputes the current page's new-card sign; nowPage must already be 0 to 2. The scan stops
    /// at the first card that still has slot_open, and an empty page keeps its previous flag.
    /// </summary>
    public void HidehasNewCardSign()
    {
        for (int j = 0; j < allCards[nowPage].Count; j++)
        {
            showHasNewCardSign[nowPage] = Singleton<GameState>.Instance.cardManage.GetCard(allCards[nowPage][j]).slot_open;
            if (showHasNewCardSign[nowPage])
            {
                break;
            }
        }
        hasNewCardSign[nowPage].gameObject.SetActive(showHasNewCardSign[nowPage]);
    }

    //摆放卡片
    private void SetCardList()
    {
        for (int i = 0; i < cardList.Length; i++)
        {
            cardList[i].gameObject.SetActive(false);
            GridLayoutGroup layout = cardList[i].GetComponent<GridLayoutGroup>();
            float width = (layout.spacing.x + 140) * ((allCards[i].Count + 1) / 2) - layout.spacing.x + layout.padding.left + layout.padding.right + 20;
            cardList[i].sizeDelta = new Vector2(width, cardList[i].sizeDelta.y);



            for (int j = 0; j < allCards[i].Count; j++)
            {
                CardUI card;
                // Reuses a parked card when bagDepot has one; only newly instantiated cards get
                // the fade-out setup.
                if (bagDepot.childCount == 0)
                {
                    card = GameObject.Instantiate(cardPrefab).GetComponent<CardUI>();
                    card.GetComponent<Transform>().SetParent(cardList[i].transform);
                    card.GetComponent<UIFadOutEntity>().SetFadOut(true);
                    card.gameObject.ResetRectTransform();
                    card.SetCardUI(allCards[i][j], CardUI.InScene.Ready,cardShowModel);
                    allCardDict.Add(allCards[i][j], card);
                }
                else
                {
                    card = bagDepot.GetChild(0).GetComponent<CardUI>();
                    card.GetComponent<Transform>().SetParent(cardList[i].transform);
                    card.gameObject.ResetRectTransform();
                    card.SetCardUI(allCards[i][j], CardUI.InScene.Ready, cardShowModel);
                    if (!allCardDict.ContainsKey(allCards[i][j]))
                    {
                        allCardDict.Add(allCards[i][j], card);
                    }
                    else
                    {
                        allCardDict[allCards[i][j]] = card;
                    }
                }
            }
        }
    }
    //刷新顶部选择按钮
    private void RefreshBagTopBtn()
    {
        for (int i = 0; i < 3; i++)
        {
            bagPageButtons[i].transform.GetChild(0).gameObject.SetActive(i == nowPage);
            bagPageButtons[i].transform.GetChild(1).gameObject.SetActive(!(i == nowPage));
            bagPageButtons[i].GetComponent<Image>().sprite = bagPageButtonSprite[i == nowPage ? 1 : 0];
        }
    }

    //刷新卡组
    public void RefreshBag(int page)
    {
        selectCardObj.SetActive(false);
        if (nowPage == page) return;
        if (nowPage != -1)
        {
            cardList[nowPage].gameObject.SetActive(false);
        }
        nowPage = page;
        bagScrollrect.content = cardList[nowPage];
        cardList[nowPage].anchoredPosition = Vector2.zero;
        cardList[nowPage].gameObject.SetActive(true);

        RefreshBagTopBtn();
        // Clears the new-card markers of the page that the last ReadCardCallBack reported, before
        // CardRead is requested for this page.
        RefreshReadedList();

        Singleton<GameState>.Instance.CardDealer.CardRead(nowPage, ReadCardCallBack);
    }

    public void RefreshReadedList()
    {
        if (readedCardListId < 0)
            return;
        foreach (var id in allCards[readedCardListId])
        {
            allCardDict[id].HideIsNewSign();
        }
        hasNewCardSign[readedCardListId].gameObject.SetActive(false);
    }

    //放回仓库
    private void BagToDepot()
    {
        for (int j = 0; j < 3; j++)
        {
            for (int i = cardList[j].childCount - 1; i >= 0; i--)
            {
                cardList[j].GetChild(0).gameObject.SetActive(false);
                cardList[j].GetChild(0).SetParent(bagDepot);
            }
        }
    }

    /// <summary>
    /// Parks every card so the next InitBag reuses it instead of instantiating.
    /// </summary>
    private void OnDisable()
    {
        BagToDepot();
    }

    /// <summary>
    /// true edits the player's cards and false the boss's cards; it picks the Select/Unselect or
    /// SelectBoss/UnselectBoss calls and the hero display.
    /// </summary>
    private bool cardShowModel = true;

    //前往卡牌商店
    public void GoShop()
    {
        selectCardObj.SetActive(false);
        SceneSingleton<UIManage>.Instance.OpenLottery(false);
        //分析
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent(analyticsName + "goShop");
    }
    //关闭备战界面
    public void Close()
    {
        switch (GameController.CurrentGameMode)
        {
            case GameController.GameMode.Mission:
                SceneSingleton<UIManage>.Instance.OpenChooseLevel(HideCheckpointReadyCallback);
                break;
            case GameController.GameMode.Compete:
                SceneSingleton<UIManage>.Instance.OpenLadder(HideCheckpointReadyCallback);
                break;
            case GameController.GameMode.Classic:
                // Classic returns to level choice for map SelectLevel[1], with 0 passed for the
                // other two arguments.
                SceneSingleton<UIManage>.Instance.OpenChooseLevel(0, Singleton<GameState>.Instance.pveHandler.SelectLevel[1], 0, HideCheckpointReadyCallback);
                break;
            default:
                SceneSingleton<UIManage>.Instance.HideCheckPointsReady();
                break;
        };
        SceneSingleton<BackButtonManager>.Instance.RemoveBackButtonAction(Close);
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent(analyticsName + "back");
    }
    public void HideCheckpointReadyCallback()
    {
        BagToDepot();
    }
    //开始游戏
    public void BeginGame()
    {
        selectCardObj.SetActive(false);
        Singleton<GameController>.Instance.BeginGame();
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent(analyticsName + "start");
    }
    public void ChangeBoss()
    {
        SceneSingleton<UIManage>.Instance.ShowSelectBossView();
    }

    public void ResetBossModel()
    {
        showHero.SetBossModel();
    }
    /// <summary>
    /// Starts a local practice session with the current boss setup.
    /// </summary>
    public void Try()
    {
        GameController.CurrentGameMode = GameController.GameMode.Practice;
        Singleton<GameState>.Instance.ArenaOffice.LocalStart();
    }

    /// <summary>
    /// Returns the slot for that consumable type, or null when there is none.
    /// </summary>
    public UI_CheckpointsReady_SetItem GetConsumableItemById(ConsumableType type)
    {
        var item = consumableItems.Find(x => x.itemType == type);
        if (item != null)
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// Coroutine that opens the popup for a clicked card. cardmask stays on while the card scrolls
    /// into view, which makes HideSelectCardObj ignore taps, and obj must be non-null because its
    /// position is read after the move.
    /// </summary>
    public IEnumerator CardOnClick(GameObject cardUI, string selectCardId, bool isEquip, bool CanUpLevel, Transform obj = null)
    {
        cardmask.SetActive(true);
        this.selectCardId = selectCardId;
        selectCardObj.SetActive(false);
        yield return TryMoveCard(obj);
        selectCardObj.transform.position = obj.position;
        Transform cardUIParent = selectCardObj.transform.FindChild("cardUI");
        // Index 0 of GetComponentsInChildren is cardUIParent itself, so index 1 is the card shown
        // last time, which is destroyed before the new one is moved in.
        Destroy(cardUIParent.GetComponentsInChildren<Transform>()[1].gameObject);
        cardUI.transform.SetParent(cardUIParent);
        cardUI.ResetRectTransform();
        this.selectCardIsEquip = isEquip;
        euqipBtnText.text = Translatable.GetTranslation(selectCardIsEquip ? "Fitcard.Btn.unEquip" : "Fitcard.Btn.equip");
        cardmask.SetActive(false);

        var oldLevel = Singleton<GameState>.Instance.cardManage.GetCardLevel(selectCardId);

        // Upgrading is offered only below level 5; a level 5 card shows the info label instead.
        if (CanUpLevel)
        {
            CanUpLevel = oldLevel < 5;
        }

        InfoBtnText.text = Translatable.GetTranslation(CanUpLevel ? "Fitcard.LevelUp.btn" : "UI.Common.Info");
        selectCardObj.SetActive(true);
    }

    /// <summary>
    /// Scrolls the current page so a card near or past a view edge ends half a card width inside
    /// it. cardWidth is the grid cell converted to world units like the edges, then halved.
    /// </summary>
    public IEnumerator TryMoveCard(Transform cardUI)
    {

        float cardWidth = bagScrollrect.content.GetComponent<GridLayoutGroup>().cellSize.x;
        cardWidth = (cardWidth / (canvasScaler.GetComponent<RectTransform>().sizeDelta.x / 2) * viewWidth) / 2 / 2;

        if (cardUI.position.x - (cardScrollRightPosition - cardWidth) > 0.1f || cardUI.position.x - (cardScrollLeftPosition + cardWidth) < 0.1f)
        {
            float moveX = 0;
            // Takes the smaller of the two shifts. With right edge 2.5, half-card 0.4 and the card
            // at x 2.4, the right shift is -0.3 and the left shift is 4.5 in size, so the page
            // moves -0.3.
            if (Math.Abs(cardScrollRightPosition - cardUI.position.x- cardWidth) < Math.Abs(cardScrollLeftPosition - cardUI.position.x+ cardWidth))
            {
                moveX = cardScrollRightPosition - cardUI.position.x- cardWidth;
            }
            else
            {
                moveX = cardScrollLeftPosition - cardUI.position.x + cardWidth;
            }
            bagScrollrect.content.DOMoveX(bagScrollrect.content.transform.position.x + moveX, 0.3f);
            // Waits slightly longer than the 0.3 s tween so the popup is placed after the card has
            // stopped.
            yield return new WaitForSeconds(0.35f);
        }
    }
    IEnumerator CardListMove(float moveX)
    {
        bagScrollrect.content.DOMoveX(moveX, 0.5f);
        yield return new WaitForSeconds(0.5f);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        selectCardObj.SetActive(false);
    }
    /// <summary>
    /// Ignored while CardOnClick is still moving a card, since cardmask is active then.
    /// </summary>
    public void HideSelectCardObj()
    {
        if (!cardmask.activeSelf)
        {
            selectCardObj.SetActive(false);
        }

    }
    //查看卡牌信息
    public void ShowCardMsg()
    {
        SceneSingleton<UIManage>.Instance.ShowCardMsgView(selectCardId, cardShowModel, CardUI.InScene.Ready);
        //分析
        SceneSingleton<MonsuAnalytics>.Instance.CardEvent(selectCardId, !cardShowModel, "check_reday");
    }
    //升级后刷新备战内的卡牌
    public void UpGradeReset(string cardId)
    {
        allCardDict[cardId].UpGradeReset();
        int currentLevel = Singleton<GameState>.Instance.cardManage.GetCardLevel(cardId);

        if (currentLevel >= 5)//卡牌已经满级,文本切换为查看
        {
            InfoBtnText.text = Translatable.GetTranslation("UI.Common.Info");
        }
    }

    //装备卡牌
    public void EquipCard()
    {
        oldEquipId = null;
        if (selectCardIsEquip)
        {
            SoundManager<MenuSoundManager>.instance.PlaySoundOnce(unequipCardAudio);
            if (cardShowModel)
            {
                Singleton<GameState>.Instance.UnselectCard(selectCardId);
            }
            else
            {
                Singleton<GameState>.Instance.UnselectBossCard(selectCardId);
            }
            //分析
            SceneSingleton<MonsuAnalytics>.Instance.CardEvent(selectCardId, !cardShowModel, "unequip_ready");
        }
        else
        {
            SoundManager<MenuSoundManager>.instance.PlaySoundOnce(equipCardAudio);
            //执行装备逻辑
            CardDefinition.CardSlot slot = GameDatas.cards.GetCardDefinition(selectCardId).Slot;
            var selectedCards = cardShowModel ? Singleton<GameController>.Instance.SelectedCards : Singleton<GameController>.Instance.SelectedBossCards;
            foreach (var card in selectedCards)
            {
                if (card.Slot == slot)
                {
                    if (cardShowModel)
                    {
                        Singleton<GameState>.Instance.UnselectCard(card.ID);
                    }
                    else
                    {
                        Singleton<GameState>.Instance.UnselectBossCard(card.ID);
                    }
                    oldEquipId = card.ID;
                    // Only the first equipped card in that slot is swapped out.
                    break;
                }
            }
            if (cardShowModel)
            {
                Singleton<GameState>.Instance.SelectCard(selectCardId);
            }
            else
            {
                Singleton<GameState>.Instance.SelectBossCard(selectCardId);
            }
            //分析
            SceneSingleton<MonsuAnalytics>.Instance.CardEvent(selectCardId, !cardShowModel, "equip_ready");
        }
        // Each selection list must hold at most three cards, one per array entry.
        string[] cardsID = new string[3];
        string[] bossCardsID = new string[3];
        int i = 0;
        foreach (CardDefinition item in Singleton<GameController>.Instance.SelectedCards)
        {
            cardsID[i] = item.ID;
            i++;
        }
        i = 0;
        foreach (CardDefinition item in Singleton<GameController>.Instance.SelectedBossCards)
        {
            bossCardsID[i] = item.ID;
            i++;
        }
        Singleton<GameState>.Instance.cardUpLvHandle.EquipCard(EquipCardCallback, cardsID, bossCardsID);
    }
    //关闭单个卡牌弹窗
    public void CloseSelectCardView()
    {
        selectCardObj.SetActive(false);
    }

    /// <summary>
    /// Records which page CardRead reported; RefreshReadedList clears that page's markers on the
    /// next page switch.
    /// </summary>
    public void ReadCardCallBack(int listId)
    {
        readedCardListId = listId;
    }

    //装备卡牌回调
    void EquipCardCallback(bool result)
    {
        selectCardObj.SetActive(false);
        if (!UtilityFunctions.IsNull(oldEquipId) && allCardDict.ContainsKey(oldEquipId))
        {
            allCardDict[oldEquipId].ResetEquipState();
        }
        allCardDict[selectCardId].ResetEquipState();
        showHero.RefreshCards(cardShowModel);

        if (EquipCardSuccessListener != null)
        {
            EquipCardSuccessListener();
        }
    }

    //获取第一张卡片
    public CardUI GetFirstCardByPageNum(int pageNum)
    {
        if (allCards.Count > pageNum && allCards[pageNum].Count > 0)
        {
            return allCardDict[allCards[pageNum][0]];
        }
        else
        {
            return null;
        }
    }

    public CardUI GetCardByCardId(string cardId)
    {
        if (allCardDict.ContainsKey(cardId))
        {
            return allCardDict[cardId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Requests endless tops for map SelectLevel[1] + 1, a one-based map number, and opens the rank
    /// view when they arrive.
    /// </summary>
    public void ShowEndlessRankListView()
    {
        Singleton<GameState>.Instance.classicHandler.EndlessTops(() => { GetEndlessRankCallback(); }, Singleton<GameState>.Instance.pveHandler.SelectLevel[1] + 1);
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("ready_ENDLESS__ShowTops");
    }

    public void GetEndlessRankCallback()
    {
        SceneSingleton<UIManage>.Instance.OpenEndlessRankView(true);
    }

    /// <summary>
    /// The rank view opens in match form (false) when the tops arrive, whatever the callback flag
    /// holds.
    /// </summary>
    public void OnShowMatchTopsClicked()
    {
        Singleton<GameState>.Instance.matchHandler.GetMatchTops(flag =>
        {
            SceneSingleton<UIManage>.Instance.OpenEndlessRankView(false);
        });

        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("ready_MATCH_ShowTops");
    }

    public void ResetCardlistFadout()
    {
        this.gameObject.GetComponent<UIFadOutRect>().SetfadOutMaterial();
    }
}
