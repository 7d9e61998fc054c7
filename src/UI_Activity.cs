/*
 * Builds the activity panel from the current activities in GameState, with one page button per
 * activity and one goal row per content entry of the chosen page. Buttons and rows are kept in
 * pools that grow but never shrink, and unused entries are hidden. A successful claim through
 * ActivityHandle redraws the panel on the same page, so the claimed state shows. Beside the panel
 * are the ad table, loaded from the advertisements config and then overridable from a JSON array,
 * and a view base whose hide runs an overridable reset before deactivating. Also here are a list
 * of back-button actions whose last one runs on Escape, and the bag preview that instantiates
 * hero, mount and pet models and puts the equipped item on them.
 */
using Weldarix.JSON;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UI_Activity : SceneSingletonRequireExisting<UI_Activity>
{
    public RectTransform buttonList;
    public RectTransform contentList;
    public UI_ActivityPageButton pageButtonEntity;
    public Translatable activityDescription;
    public UI_ActivityContent activityContentEntity;
    /// <summary>
    /// Pooled page buttons, matched to the activity list by index. Entries past the current count
    /// are hidden, not destroyed, and Init reactivates them when they are reused.
    /// </summary>
    private List<UI_ActivityPageButton> buttons = new List<UI_ActivityPageButton>();
    /// <summary>
    /// Pooled goal rows for the open page, reused and hidden the same way as the buttons.
    /// </summary>
    private List<UI_ActivityContent> contents = new List<UI_ActivityContent>();

    private void OnEnable()
    {
        // Each time the panel is enabled, the buttons are rebuilt and the first activity's page is
        // opened.
        SetInfo(true);
    }

    public void RefreshPanel(ActivityType type)
    {
        // Rebuilds the buttons without jumping to the first page, then reopens the requested page.
        // ClaimCallback uses this to redraw the page whose item was just claimed.
        SetInfo(false);
        OnPageButtonClicked(type);
    }

    private void SetInfo(bool openFirstPage)
    {
        List<ActivityHandle.Activity> activities = GameState.Instance.ActivityHandle.GetCurrentActivities();
        for (int i = 0; i < activities.Count; i++)
        {
            ActivityHandle.Activity a = activities[i];
            UI_ActivityPageButton button;
            // Reuses the button at this index if the pool has one. Otherwise it instantiates one
            // from the template, parents it under buttonList and resets its transform so the
            // layout group places it.
            if (i < buttons.Count)
            {
                button = buttons[i];
            }
            else
            {
                button = Instantiate<UI_ActivityPageButton>(pageButtonEntity);
                button.transform.SetParent(buttonList);
                Utility.ResetRectTransform(button.gameObject);
                buttons.Add(button);
            }
            button.Init(a.type, a.buttonTextKey);
        }
        // Hides leftover pooled buttons: with 5 pooled and 3 activities, indexes 3 and 4 are
        // hidden.
        for (int i = activities.Count; i < buttons.Count; i++)
            buttons[i].gameObject.SetActive(false);
        // With no activities the method returns here, so the list height is left as it was and no
        // page is opened.
        if (activities.Count <= 0)
        {
            activityDescription.SetTranslate("UI.ActivityPanel.NoActivity");
            // The goal rows of the page shown before are hidden under the empty message.
            foreach (var c in contents)
                c.gameObject.SetActive(false);
            return;
        }
        VerticalLayoutGroup vlg = buttonList.GetComponent<VerticalLayoutGroup>();
        LayoutElement le = pageButtonEntity.GetComponent<LayoutElement>();
        var size = buttonList.sizeDelta;
        // Sizes the list to fit its children, using the template's LayoutElement height for every
        // button. With 3 activities, a preferred height of 80, spacing 10 and padding 5 top and
        // bottom, the height is 3*80 + 2*10 + 5 + 5 = 270.
        size.y = activities.Count * le.preferredHeight + (activities.Count - 1) * vlg.spacing + vlg.padding.top + vlg.padding.bottom;
        buttonList.sizeDelta = size;
        // Only OnEnable opens the first page here; RefreshPanel opens its own page after this
        // returns.
        if (openFirstPage)
            OnPageButtonClicked(activities[0].type);
    }

    public void OnPageButtonClicked(ActivityType type)
    {
        // Each button compares its own type with the chosen one and takes the chosen or not-chosen
        // sprite.
        foreach (var b in buttons)
        {
            b.SetButtonState(type);
        }
        ActivityHandle.Activity a = GameState.Instance.ActivityHandle.GetActivity(type);
        activityDescription.SetTranslate(a.detailDescKey);
        // Each row gets the page's shared goal text key and its own content entry.
        for (int i = 0; i < a.activityContents.Count; i++)
        {
            UI_ActivityContent content;
            if (i < contents.Count)
            {
                content = contents[i];
            }
            else
            {
                content = Instantiate<UI_ActivityContent>(activityContentEntity);
                content.transform.SetParent(contentList);
                Utility.ResetRectTransform(content.gameObject);
                contents.Add(content);
            }
            content.Init(a.detailGoalKey, a.activityContents[i]);
        }
        for (int i = a.activityContents.Count; i < contents.Count; i++)
            contents[i].gameObject.SetActive(false);
        VerticalLayoutGroup vlg = contentList.GetComponent<VerticalLayoutGroup>();
        LayoutElement le = activityContentEntity.GetComponent<LayoutElement>();
        var size = contentList.sizeDelta;
        // Uses the same height formula as the button list. With no content entries, the result is
        // the padding minus one spacing.
        size.y = a.activityContents.Count * le.preferredHeight + (a.activityContents.Count - 1) * vlg.spacing + vlg.padding.top + vlg.padding.bottom;
        contentList.sizeDelta = size;
    }

    public void OnCloseClicked()
    {
        SceneSingleton<UIManage>.Instance.HideActivity();
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("activity_close");
    }
}
/// <summary>
/// One goal row that shows progress against the goal, the claim state and a reward line. It keeps
/// its content entry so the claim button acts on it.
/// </summary>
public class UI_ActivityContent : MonoBehaviour
{
    public Text ProgressText;
    public Text rewards;
    public Translatable goalText;
    public Translatable claimText;
    public Button claimButton;
    private ActivityHandle.ActivityContent currentActivity;
    /// <summary>
    /// Unit suffixes for GetAmountText, listed from the largest key to the smallest. The
    /// division-and-remainder walk depends on reading them in that order.
    /// </summary>
    private Dictionary<int, string> numberTextDict = new Dictionary<int, string>
    {
        { 10000, "万"},
        { 1000, "千"},
        { 100, "百" }
    };

    public void Init(string goalKey, ActivityHandle.ActivityContent content)
    {
        currentActivity = content;
        // Shows progress as, e.g., "3 / 10". The goal number also fills the parameter of the
        // translated goal text.
        this.ProgressText.text = string.Format("{0} / {1}", content.GetProgress(), content.GetGoal());
        this.goalText.SetText(Translatable.GetTranslationWithParameter(goalKey, content.GetGoal()));
        // There are three states. If already claimed, the button is hidden and the claimed label
        // is shown. Otherwise the button stays visible and its label tells whether the goal is
        // met; OnClaimClicked handles both cases.
        if(content.claimed)
        {
            this.claimButton.gameObject.SetActive(false);
            this.claimText.SetTranslate("UI.ActivityPanel.Claimed");
        }
        else
        {
            this.claimButton.gameObject.SetActive(true);
            if (content.CanClaim())
                this.claimText.SetTranslate("UI.ActivityPanel.Claim");
            else
                this.claimText.SetTranslate("UI.ActivityPanel.CanNotClaim");
        }
        // Joins the reward descriptions with no separator; only the card entries end with a space.
        var rewardStr = string.Empty;
        foreach (var r in content.rewards)
        {
            rewardStr += this.getDescString(r);
        }
        this.rewards.text = rewardStr;
        // Activation comes last, which also revives a row hidden by an earlier page with fewer
        // entries.
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns one reward into a rich-text inline icon tag, followed by "x" and the amount. Gems,
    /// coins, hearts and points use GetAmountText; cards show their translated name and the plain
    /// amount. An unknown type, a card with no definition, or a card type other than Common, Rare
    /// or Epic gives an empty string, so that reward adds nothing.
    /// </summary>
    private string getDescString(ResourceContent content)
    {
        var amountText = GetAmountText(content.amount);
        if (content.type == ResourceType.GEMS)
            return string.Format("<quad name=Gem size=24 width=1 offsetX=0 offsetY=-2 />x{0}", amountText);
        else if (content.type == ResourceType.COINS)
            return string.Format("<quad name=Coin size=24 width=1 offsetX=0 offsetY=-2 />x{0}", amountText);
        else if (content.type == ResourceType.HEARTS)
            return string.Format("<quad name=Strength size=24 width=1 offsetX=0 offsetY=-2 />x{0}", amountText);
        else if (content.type == ResourceType.POINTS)
            return string.Format("<quad name=baoshi size=24 width=1 offsetX=0 offsetY=-2 />x{0}", amountText);
        else if (content.type == ResourceType.CARDS)
        {
            var c = GameDatas.cards.GetCardDefinition(content.id);
            if (c != null)
            {
                var name = Translatable.GetTranslation(c.Name);
                switch (c.Type)
                {
                    case CardDefinition.CardType.Common:
                        return string.Format("<quad name=Icon_baika size=24 width=1 offsetX=0 offsetY=-2 />{0}x{1} ", name, content.amount);
                    case CardDefinition.CardType.Rare:
                        return string.Format("<quad name=Icon_huangka size=24 width=1 offsetX=0 offsetY=-2 />{0}x{1} ", name, content.amount);
                    case CardDefinition.CardType.Epic:
                        return string.Format("<quad name=Icon_zika size=24 width=1 offsetX=0 offsetY=-2 />{0}x{1} ", name, content.amount);
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Writes an amount with unit suffixes by repeated division and remainder. For 12345: 1 plus
    /// the 10000 suffix, leaving 2345; 2 plus the 1000 suffix, leaving 345; 3 plus the 100 suffix,
    /// leaving 45, appended last as plain digits. A zero quotient is skipped, so 10005 gives 1, the
    /// 10000 suffix and 5. Zero gives an empty string.
    /// </summary>
    private string GetAmountText(int amount)
    {
        StringBuilder b = new StringBuilder();
        foreach (var d in numberTextDict)
        {
            int temp = amount / d.Key;
            if (temp > 0)
            {
                b.Append(temp).Append(d.Value);
            }
            amount = amount % d.Key;
        }
        if (amount > 0)
        {
            b.Append(amount);
        }
        return b.ToString();
    }

    public void OnClaimClicked()
    {
        // A met goal is claimed through ActivityHandle with ClaimCallback. For an unmet goal, the
        // panel is closed first, then charging goals open the gem shop and the gems-used goal
        // opens the lottery; other types only log the event.
        if(currentActivity.CanClaim())
        {
            GameState.Instance.ActivityHandle.ClaimActivity(currentActivity.id, this.ClaimCallback);
            SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("activity_claim_" + currentActivity.id);
        }
        else
        {
            switch (currentActivity.type)
            {
                case ActivityType.charge_fee_total:
                case ActivityType.charge_best:
                    SceneSingleton<UIManage>.Instance.HideActivity();
                    SceneSingleton<UIManage>.Instance.OpenGemShop();
                    break;
                case ActivityType.gem_used_total:
                    SceneSingleton<UIManage>.Instance.HideActivity();
                    SceneSingleton<UIManage>.Instance.OpenLottery();
                    break;
            }
            // The finish event is logged for every unmet click, whether or not a shop opened.
            SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("activity_finish_" + currentActivity.id);
        }
    }

    /// <summary>
    /// Runs when the claim request answers; on failure nothing changes on screen. On success the
    /// rewards are shown and the panel is redrawn on this row's page, which also re-Inits this row
    /// as claimed.
    /// </summary>
    void ClaimCallback(bool flag, List<ResourceContent> rewards)
    {
        if (flag)
        {
            SceneSingleton<UIManage>.Instance.ShowAward(rewards);
            UI_Activity.Instance.RefreshPanel(currentActivity.type);
        }
    }
}
/// <summary>
/// Tab for one activity type. Clicking it opens that page through the panel singleton, which then
/// calls SetButtonState on every tab to mark the chosen one.
/// </summary>
public class UI_ActivityPageButton : MonoBehaviour
{
    public Translatable ButtonText;
    public Image buttonImage;
    public Sprite buttonImageChoosen;
    public Sprite buttonImageNotChoosen;
    private ActivityType activityType;

    public void Init(ActivityType type, string buttonKey)
    {
        activityType = type;
        ButtonText.SetTranslate(buttonKey);
        // Activating here brings back a pooled button hidden by an earlier, shorter list.
        this.gameObject.SetActive(true);
    }

    public void OnButtonClicked()
    {
        UI_Activity.Instance.OnPageButtonClicked(activityType);
        SceneSingleton<MonsuAnalytics>.Instance.CommonEvent("activity_page_" + activityType.ToString());
    }

    public void SetButtonState(ActivityType type)
    {
        bool isChoosen = this.activityType == type;
        buttonImage.sprite = isChoosen ? buttonImageChoosen : buttonImageNotChoosen;
    }
}
/// <summary>
/// One ad's limit settings and rewards, stored by AdId in GameDataAdvertisements.
/// </summary>
public class GameDataAdvertisement
{
    public AdId id;
    public AdLimitType limit;
    public int count;
    public AdType type;
    public bool server;
    public List<ResourceContent> rewards;

    public GameDataAdvertisement(AdId _id, AdLimitType _limit, int _count, AdType _type, bool _server = false, List<ResourceContent> _rewards = null)
    {
        this.id = _id;
        this.limit = _limit;
        this.count = _count;
        this.type = _type;
        this.server = _server;
        // A null reward list becomes an empty one. The config loader relies on this: it builds
        // each entry without rewards, then adds reward rows to this list.
        this.rewards = _rewards == null ? new List<ResourceContent>() : _rewards;
    }
}
public class GameDataAdvertisements
{
    private Dictionary<AdId, GameDataAdvertisement> datas;

    /// <summary>
    /// Makes two passes over the advertisements config. The first creates one entry per ad row, and
    /// Dictionary.Add throws if two rows share an id. The second attaches reward rows to the entry
    /// with the matching id, and drops reward rows whose id has no entry.
    /// </summary>
    public GameDataAdvertisements()
    {
        datas = new Dictionary<AdId, GameDataAdvertisement>();
        GameAdvertisementDefinitions adv = ConfigurationLoader.Load<GameAdvertisementDefinitions>("advertisements");
        foreach(GameAdvertisementDefinitions.GameAdLimit adv_def in adv.广告列表)
        {
            datas.Add(adv_def.广告序号, new GameDataAdvertisement(adv_def.广告序号, adv_def.限制类型, adv_def.限制数量, adv_def.广告类型, adv_def.服务器记录));
        }
        foreach (GameAdvertisementDefinitions.GameAdReward reward_def in adv.奖励列表)
        {
            var key = reward_def.广告序号;
            if (datas.ContainsKey(key))
            {
                datas[key].rewards.Add(new ResourceContent(reward_def.奖励类型, reward_def.奖励id, reward_def.奖励数量));
            }
        }
    }

    /// <summary>
    /// Returns null for an id with no entry, so callers must check the result.
    /// </summary>
    public GameDataAdvertisement GetRewardAd(AdId type)
    {
        if(datas.ContainsKey(type))
        {
            return datas[type];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Overlays entries from a JSON array on the config data. An element whose id, limit or type
    /// string fails to convert to its enum is skipped. Otherwise the indexer adds the id, or
    /// replaces the whole existing entry, rewards included, with the list read from "rankRewards".
    /// </summary>
    public void LoadJsonArray(JSONArray jsonArray)
    {
        for (int i = 0; i < jsonArray.Length; i++)
        {
            var jsonObject = jsonArray[i].Obj;
            var success = true;
            AdId id = UtilityFunctions.StringToEnum<AdId>(jsonObject.GetString("id"), out success, AdId.splash, true);
            if (!success)
            {
                continue;
            }
            AdLimitType limit = UtilityFunctions.StringToEnum<AdLimitType>(jsonObject.GetString("limit"), out success, AdLimitType.Count, true);
            if (!success)
            {
                continue;
            }
            AdType type = UtilityFunctions.StringToEnum<AdType>(jsonObject.GetString("type"), out success, AdType.splash, true);
            if (!success)
            {
                continue;
            }
            var count = (int)jsonObject.GetNumber("count");
            var server = jsonObject.GetBoolean("server");
            var rankRewards = Utility.LoadResourceContents(jsonObject.GetArray("rankRewards"));
            datas[id] = new GameDataAdvertisement(id, limit, count, type, server, rankRewards);
        }
    }
}
/// <summary>
/// Base for views that reset their animation when hidden. HideView and ResetAnimation call the
/// overridable RestViewAnimation first and then deactivate the object, so an override runs while
/// the object is still active.
/// </summary>
public class AnimationViewBase : MonoBehaviour
{
    public void HideView()
    {
        this.ResetAnimation();
    }

    public void ResetAnimation()
    {
        this.RestViewAnimation();
        this.gameObject.SetActive(false);
    }

    public virtual void RestViewAnimation()
    {

    }
}
/// <summary>
/// Treats the Escape key as a back button. Only the action at the end of the list runs, so the last
/// one added acts as the top. Nothing runs while the button is disabled or a loading screen is
/// active.
/// </summary>
public class BackButtonManager : SceneSingleton<BackButtonManager>
{
    /// <summary>
    /// A count of outstanding disable requests rather than a flag, so nested disables need matching
    /// enables.
    /// </summary>
    private int backButtonDisabled;
    private readonly List<Action> backButtonActions = new List<Action>();



    public bool BackButtonDisabled
    {
        get
        {
            return this.backButtonDisabled > 0;
        }

        set
        {
            // Each true adds one and each false removes one, floored at zero. For example, true,
            // true, false leaves 1, so the button is still disabled; false at 0 stays 0.
            this.backButtonDisabled = Mathf.Max(this.backButtonDisabled + (value ? 1 : -1), 0);
        }
    }

    /// <summary>
    /// Drops every action and every disable request at once.
    /// </summary>
    public void Reset()
    {
        this.backButtonActions.Clear();
        this.backButtonDisabled = 0;
    }

    public void SetBackButtonAction(Action act, int index = -1)
    {
        if (index == -1)
            this.backButtonActions.Add(act);
        else
        {
            // An explicit index is clamped to 0..Count-1, so it never reaches the end and never
            // displaces the current last action. With 3 actions, index 10 becomes 2 and the new
            // action goes before the last one. With an empty list the clamp gives 0.
            index = Mathf.Max(Mathf.Min(index, this.backButtonActions.Count - 1), 0);
            this.backButtonActions.Insert(index, act);
        }
    }

    public void RemoveBackButtonAction(Action act)
    {
        // Removes only the first matching delegate, so one added twice needs two removals.
        this.backButtonActions.Remove(act);
    }

    #region "private methods"

    private void Update()
    {
        // The disable state is checked before the key is read, so a press while disabled is
        // dropped, not queued.
        if (BackButtonDisabled)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SceneSingletonRequireExisting<Loading>.Instance.IsLoadingActive)
                return;
            this.InvokeBackbuttonAction();
        }
    }

    private void InvokeBackbuttonAction()
    {
        if (backButtonActions.Count == 0)
            return;

        // The invoked action stays in the list; only RemoveBackButtonAction takes it off.
        this.backButtonActions[this.backButtonActions.Count - 1].Invoke();
    }

    #endregion
}
/// <summary>
/// Preview of a hero, mount, pet and equipped item. Each model is loaded from Resources under
/// Characters/UIShowModel and parented to its holder. A built mount hides the hero, and the item
/// goes on whichever of the hero's and the mount's CustomizationItemHandler exist.
/// </summary>
public class BagShowModelManage : MonoBehaviour
{
    public GameObject heroModel;
    public GameObject mountModel;
    public GameObject petModel;
    private GameObject hero;
    private GameObject mount;
    private GameObject pet;
    private string heroName;
    private string mountName;
    private string petName;
    /// <summary>
    /// Names from the last build attempt, set before the prefab is loaded, so a failed load still
    /// counts. CreateAllModels and CreateAllOthersModels compare them with the wanted names to skip
    /// rebuilds.
    /// </summary>
    private string lastheroName;
    private string lastmountName;
    private string lastpetName;
    private string currentEquipId;
    /// <summary>
    /// The item currently applied. DestroyEquip removes it from the handlers, while currentEquipId
    /// is the one to apply next.
    /// </summary>
    private string lastEquipId;
    private bool petFly = false;
    private bool mountFly = false;
    /// <summary>
    /// Sorting order given to the hero's MeshRenderer, applied only to heroes built after SetLayer.
    /// </summary>
    private int layer = 1;
    /// <summary>
    /// Holder positions: the F values are used when the matching fly flag is set and the D values
    /// otherwise, then the Dev offset is added.
    /// </summary>
    private Vector2 mountF = new Vector2(-50, 0);
    private Vector2 mountD = new Vector2(-50, -135);
    private Vector2 petF = new Vector2(130, 42);
    private Vector2 petD = new Vector2(136, -126);
    private Vector2 petDev = new Vector2(0, 0);
    private Vector2 mountDev = new Vector2(0, 0);
    private Vector2 petScale = Vector2.one;
    private Vector2 mountScale = Vector2.one;
    public CustomizationItemHandler itemHandler
    {
        get; private set;
    }
    /// <summary>
    /// Handler found on the mount model, so the item can also be put on the mount.
    /// </summary>
    private CustomizationItemHandler itemHandler_Mount
    {
        get; set;
    }
    private void Awake()
    {

    }

    /// <summary>
    /// Builds the model for one card id. An id with no card definition is built as the hero if it
    /// equals the selected character's prefab name, and an error is logged either way. Mount and
    /// pet cards rebuild their model, item cards replace the applied item, and Equip cards change
    /// nothing.
    /// </summary>
    public void CreateModel(string type, string modelId)
    {
        CardDefinition cardDef = CardDefinitions.GetDefinitionForCardId(modelId);
        if (cardDef == null)
        {
            string heroID = GameController.Instance.SelectedCharacter.prefabName;
            if (modelId.Equals(heroID))
            {
                heroName = heroID;
                CreateHeroModel();
            }
            Logger.Error("CRITICAL: could not find card local card definition for id: " + modelId + ". Ignoring card");
            return;
        }
        switch (cardDef.Slot)
        {
            case CardDefinition.CardSlot.Mount:
                mountName = cardDef.PrefabName;
                CreateMountModel();
                break;
            case CardDefinition.CardSlot.Pet:
                petName = cardDef.PrefabName;
                CreatePetModel();
                break;
            case CardDefinition.CardSlot.Equip:
                break;
            case CardDefinition.CardSlot.Item:
                currentEquipId = cardDef.ID;
                CreateEquip();
                break;
            default:
                Logger.Error("CRITICAL: " + modelId + " can not be shown in the exhibit");
                return;
        }
    }

    /// <summary>
    /// Replaces the hero model, leaving none if the name is empty or the prefab is missing. The
    /// hero is zeroed under heroModel and scaled by 100, and the handler found in it or its
    /// children becomes the item target. withEquip reapplies the current item.
    /// </summary>
    private void CreateHeroModel(bool withEquip = false)
    {
        if (hero != null)
        {
            Destroy(hero);

        }
        this.lastheroName = heroName;
        if (string.IsNullOrEmpty(heroName))
            return;
        GameObject prefab = Resources.Load("Characters/UIShowModel/" + heroName) as GameObject;
        if (prefab == null)
            return;
        hero = Instantiate(prefab);
        hero.transform.SetParent(this.heroModel.transform);

        hero.GetComponent<MeshRenderer>().sortingOrder = layer;
        RectTransform rt = hero.GetComponent<RectTransform>();
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        rt.localEulerAngles = Vector3.zero;
        rt.localPosition = Vector3.zero;
        rt.localScale = 100 * Vector3.one;
        this.itemHandler = Utility.TryGetComponent_InObjAndChildren<CustomizationItemHandler>(this.hero);
        if (withEquip)
            this.CreateEquip();
        hero.SetActive(true);
    }
    /// <summary>
    /// Replaces the mount and places its holder at the chosen position plus offset, then scales it.
    /// The mount is scaled by 40 and hides the hero. withEquip defaults to true, so a mount built
    /// through CreateModel also gets the current item.
    /// </summary>
    private void CreateMountModel(bool withEquip = true)
    {
        if (mount != null)
        {
            Destroy(mount);

        }
        this.lastmountName = mountName;
        // An empty name returns here after destroying the old mount, without showing the hero
        // again; callers handle that.
        if (string.IsNullOrEmpty(mountName))
            return;
        GameObject prefab = Resources.Load("Characters/UIShowModel/" + mountName) as GameObject;
        if (prefab == null)
            return;
        mount = Instantiate(prefab);
        mount.transform.SetParent(this.mountModel.transform);
        if(mountFly) 
            mountModel.GetComponent<RectTransform>().anchoredPosition = mountF;
        else
            mountModel.GetComponent<RectTransform>().anchoredPosition = mountD;

        mountModel.GetComponent<RectTransform>().anchoredPosition += mountDev;
        mountModel.GetComponent<RectTransform>().localScale = mountScale;
        RectTransform rt = mount.GetComponent<RectTransform>();
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        rt.localEulerAngles = Vector3.zero;
        rt.localPosition = Vector3.zero;

        rt.localScale = 40 * Vector3.one;
        if (this.hero != null)
            this.hero.SetActive(false);
        itemHandler_Mount = Utility.TryGetComponent_InObjAndChildren<CustomizationItemHandler>(mount);
        if (withEquip)
            this.CreateEquip();
    }

    /// <summary>
    /// Replaces the pet and places its holder the same way as the mount. It leaves the hero visible
    /// and takes no item.
    /// </summary>
    private void CreatePetModel()
    {
        if (pet != null)
        {
            Destroy(pet);
        }
        this.lastpetName = petName;
        if (string.IsNullOrEmpty(petName))
            return;
        GameObject prefab = Resources.Load("Characters/UIShowModel/" + petName) as GameObject;
        if (prefab == null)
            return;
        pet = Instantiate(prefab);
        pet.transform.SetParent(this.petModel.transform);
        if (petFly)
            petModel.GetComponent<RectTransform>().anchoredPosition = petF;
        else
            petModel.GetComponent<RectTransform>().anchoredPosition = petD;

        petModel.GetComponent<RectTransform>().anchoredPosition += petDev;
        petModel.GetComponent<RectTransform>().localScale = petScale;
        Utility.ResetRectTransform(pet);
       
    }


    /// <summary>
    /// Removes the previously applied item, if any, then applies currentEquipId to each handler
    /// present. Calling this after a model build puts the item on the new model; an empty
    /// currentEquipId only clears the item.
    /// </summary>
    private void CreateEquip()
    {
        if (!string.IsNullOrEmpty(lastEquipId))
        {
            this.DestroyEquip();
        }
        this.lastEquipId = this.currentEquipId;

        if (!string.IsNullOrEmpty(this.currentEquipId))
        {
            if (this.itemHandler != null)
                itemHandler.SetCustomizationItem(this.currentEquipId, false);
            if (this.itemHandler_Mount != null)
            {
                this.itemHandler_Mount.SetCustomizationItem(this.currentEquipId, false);
            }
        }
    }
    /// <summary>
    /// Takes lastEquipId off both handlers and clears it, so a second call does nothing.
    /// </summary>
    private void DestroyEquip()
    {
        if (!string.IsNullOrEmpty(lastEquipId))
        {
            if (this.itemHandler != null)
                itemHandler.RemoveCustomizationItem(lastEquipId);
            if (this.itemHandler_Mount != null)
            {
                itemHandler_Mount.RemoveCustomizationItem(lastEquipId);
            }
            this.lastEquipId = string.Empty;
        }
    }
    /// <summary>
    /// Builds the preview from the local player's selected character and cards. All names are reset
    /// first, so a slot with no card ends up empty, and the last card in a slot wins. Hero and
    /// mount are always rebuilt, each reapplying the item; the pet is rebuilt only if its name
    /// changed.
    /// </summary>
    public void CreateAllModels()
    {

        string heroID = GameController.Instance.SelectedCharacter.prefabName;
        heroName = heroID;
        mountName = string.Empty;
        petName = string.Empty;
        currentEquipId = string.Empty;
        List<CardDefinition> currentCards = GameController.Instance.SelectedCards;
        foreach (var card in currentCards)
        {
            if (card.Slot == CardDefinition.CardSlot.Mount)
            {
                mountName = card.PrefabName;
            }
            else if (card.Slot == CardDefinition.CardSlot.Pet)
            {
                petName = card.PrefabName;
            }
            // The weapon slot is Item, as in CreateModel and the card bag.
            else if (card.Slot == CardDefinition.CardSlot.Item)
            {
                currentEquipId = card.ID;
            }
        }
        CreateHeroModel(true);
        CreateMountModel(true);
        // Without a mount, any mount object is hidden and the hero built above stays visible; with
        // a mount, the hero is hidden.
        if (string.IsNullOrEmpty(mountName))
        {
            if (mount != null)
                mount.SetActive(false);

        }
        else if (hero != null)
            hero.SetActive(false);
        if (lastpetName != petName)
            CreatePetModel();
    }

    /// <summary>
    /// Shows another player's cards and rebuilds only the parts whose prefab name or equipment
    /// differs from the last one built; ids with no card definition are skipped.
    /// </summary>
    public void CreateAllOthersModels(string[] ids)
    {
        // The hero still comes from the local player's selected character; only the mount, pet and
        // item come from ids.
        string heroID = GameController.Instance.SelectedCharacter.prefabName;
        heroName = heroID;
        mountName = string.Empty;
        petName = string.Empty;
        currentEquipId = string.Empty;
        for (int i = 0; i < ids.Length; ++i)
        {
            CardDefinition cardDef = CardDefinitions.GetDefinitionForCardId(ids[i]);
            if (cardDef == null)
                continue;
            if (cardDef.Slot == CardDefinition.CardSlot.Mount)
            {
                mountName = cardDef.PrefabName;
            }
            else if (cardDef.Slot == CardDefinition.CardSlot.Pet)
            {
                petName = cardDef.PrefabName;
            }
            // The weapon slot is Item.
            else if (cardDef.Slot == CardDefinition.CardSlot.Item)
            {
                currentEquipId = cardDef.ID;
            }
        }

        if (lastheroName != heroName)
            CreateHeroModel(true);
        if (lastmountName != mountName)
            CreateMountModel(true);
        // With no mount, the bare hero is shown again.
        if (string.IsNullOrEmpty(mountName) && hero != null)
            hero.SetActive(true);
        // If a rebuild above already applied the item, lastEquipId already equals currentEquipId
        // and this step is skipped.
        if (lastEquipId != currentEquipId)
            CreateEquip();
        if (lastpetName != petName)
            CreatePetModel();
    }

    /// <summary>
    /// Builds the hero of the given character definition without reapplying the item.
    /// </summary>
    public void CreateHeroModele(int id)
    {
        heroName = CharacterDefinitions.GetCharacterDefinition(id).prefabName;
        CreateHeroModel();
    }

    public void SetLayer(int num)
    {
        layer = num;
    }

    /// <summary>
    /// New positions take effect the next time the mount or pet is built; the current holders are
    /// not moved.
    /// </summary>
    public void SetPoint(Vector2 MountF, Vector2 MountD, Vector2 PetF, Vector2 PetD)
    {
        mountF = MountF;
        mountD = MountD;
        petF = PetF;
        petD = PetD;
    }

    /// <summary>
    /// Scales this whole preview object, not the per-model mountScale or petScale.
    /// </summary>
    public void SetScale(Vector2 scale)
    {
        base.gameObject.GetComponent<RectTransform>().localScale = scale;
    }

    /// <summary>
    /// Removes the model for one card. A removed mount gives way to the hero, which is shown or
    /// built with the item. A pet is destroyed, and an item is taken off both handlers and cleared.
    /// An unknown id or another slot changes nothing.
    /// </summary>
    public void DestryCard(string modelId)
    {
        CardDefinition cardDef = CardDefinitions.GetDefinitionForCardId(modelId);
        if (cardDef == null)
            return;
        switch (cardDef.Slot)
        {
            case CardDefinition.CardSlot.Mount:
                Destroy(mount);
                // The removed mount is forgotten, so equipping it again rebuilds it.
                lastmountName = string.Empty;
                if (hero != null)
                {
                    hero.SetActive(true);
                }
                else
                {
                    CreateHeroModel(true);
                }
                break;
            case CardDefinition.CardSlot.Pet:
                // The removed pet is forgotten, so equipping it again rebuilds it.
                petName = lastpetName = string.Empty;
                Destroy(pet);
                break;
            // The weapon slot is Item.
            case CardDefinition.CardSlot.Item:
                DestroyEquip();
                currentEquipId =string.Empty;
                break;
        }
    }
}
