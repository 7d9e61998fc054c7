using System;
using UnityEngine;

/// <summary>
/// The menu scene's screen manager: it holds the shared prompt box and opens the screens other
/// code asks for.
/// </summary>
public class UIManage : SceneSingleton<UIManage>
{
    public UI_promptBox promptBoxScript;

    public GameObject coinsGiftView;

    public GameObject strengthBuyView;

    public GameObject selectBossView;

    public GameObject gemShopView;

    public UI_Mail mailScript;

    public UI_ShowCards showCardsScript;

    public GameObject activityView;

    public GameObject lotteryView;

    public UI_ChooseLevel chooseLevelScript;

    public GameObject ladderView;

    public GameObject checkPointsReadyView;

    public GameObject cardMsgView;

    public GameObject endlessRankView;

    public GameObject awardView;

    public GameObject hintView;

    public UnityEngine.UI.Text hintText;

    /// <summary>
    /// The rewards the award view shows now.
    /// </summary>
    public System.Collections.Generic.List<ResourceContent> ShownAward { get; private set; }

    private Action awardClosedCallback;

    /// <summary>
    /// Shows the shared prompt box (UI_promptBox fills it first).
    /// </summary>
    public void ShowPromptBox()
    {
        if (promptBoxScript != null)
        {
            promptBoxScript.transform.SetAsLastSibling();
            promptBoxScript.gameObject.SetActive(true);
            Show(promptBoxScript.promptBox);
        }
    }

    public void HidePromptBox()
    {
        if (promptBoxScript != null)
        {
            promptBoxScript.gameObject.SetActive(false);
        }
    }

    public void ShowSelectBossView()
    {
        Show(selectBossView);
    }

    public void OpenGemShop()
    {
        Show(gemShopView);
    }

    /// <summary>
    /// Opens the coin gift screen, offered when coins run short while the player holds gift
    /// tickets.
    /// </summary>
    public void OpenCoinsGiftView(Action<int, int> successCallback, int cost, int coinCost, int gemCost)
    {
        Show(coinsGiftView);
    }

    /// <summary>
    /// Opens the screen that sells hearts (stamina).
    /// </summary>
    public void OpenStrengthBuyView()
    {
        Show(strengthBuyView);
    }

    public void HideSelectBossView()
    {
        Hide(selectBossView);
    }

    public void HideActivity()
    {
        Hide(activityView);
    }

    /// <summary>
    /// Opens the card shop (the lottery). fromMainMenu is false when it is opened over the ready
    /// screen, which stays as it is underneath.
    /// </summary>
    public void OpenLottery(bool fromMainMenu = true)
    {
        Show(lotteryView);
    }

    /// <summary>
    /// Goes back from the ready screen to the level map as it was; hideCallback runs once the ready
    /// screen is hidden.
    /// </summary>
    public void OpenChooseLevel(Action hideCallback)
    {
        HideCheckPointsReady();
        if (chooseLevelScript != null)
        {
            chooseLevelScript.gameObject.SetActive(true);
        }
        if (hideCallback != null)
        {
            hideCallback();
        }
    }

    /// <summary>
    /// As above, with the map set to a difficulty, scene and level (each from 0).
    /// </summary>
    public void OpenChooseLevel(int difficulty, int map, int level, Action hideCallback)
    {
        if (chooseLevelScript != null)
        {
            chooseLevelScript.difficulty = difficulty;
            chooseLevelScript.map = map;
            chooseLevelScript.level = level;
        }
        OpenChooseLevel(hideCallback);
    }

    /// <summary>
    /// Goes back from the ready screen to the arena (ladder); hideCallback runs once the ready screen
    /// is hidden.
    /// </summary>
    public void OpenLadder(Action hideCallback)
    {
        HideCheckPointsReady();
        Show(ladderView);
        if (hideCallback != null)
        {
            hideCallback();
        }
    }

    public void HideCheckPointsReady()
    {
        Hide(checkPointsReadyView);
    }

    /// <summary>
    /// Opens the card detail view of one card, from the given screen; playerCard is false for a boss
    /// card.
    /// </summary>
    public void ShowCardMsgView(string cardId, bool playerCard, CardUI.InScene fromScene)
    {
        cardMsgView.GetComponent<UI_CardMsg>().SetView(cardId, playerCard);
        Show(cardMsgView);
    }

    /// <summary>
    /// Opens the full ranking: the endless one (classic) or the match one, as last fetched.
    /// </summary>
    public void OpenEndlessRankView(bool classic)
    {
        if (endlessRankView != null)
        {
            endlessRankView.GetComponent<UI_EndlessRankView>().SetView(classic);
        }
        Show(endlessRankView);
    }

    /// <summary>
    /// Shows the rewards just received; closedCallback runs when the award view is closed.
    /// </summary>
    public void ShowAward(System.Collections.Generic.List<ResourceContent> rewards, Action closedCallback = null)
    {
        ShownAward = rewards;
        awardClosedCallback = closedCallback;
        Show(awardView);
    }

    public void HideAward()
    {
        Hide(awardView);
        Action callback = awardClosedCallback;
        awardClosedCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Shows a short hint (already translated), such as what unlocks a level.
    /// </summary>
    public void ShowHintView(string hint)
    {
        if (hintText != null)
        {
            hintText.text = hint;
        }
        Show(hintView);
    }

    private static void Hide(GameObject view)
    {
        if (view != null)
        {
            view.SetActive(false);
        }
    }

    private static void Show(GameObject view)
    {
        if (view != null)
        {
            view.SetActive(true);
        }
    }
}
