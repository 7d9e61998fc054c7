/*
 * Provides one reusable prompt dialog. Show fills the title, body and button text, replaces the
 * button's single click handler and displays the dialog in one of two ways. Through UIManage in
 * the main menu, or otherwise by activating itself and registering hide with the back button
 * manager. The resource form shows a cost icon and amount and hands that amount to the callback.
 * The helper methods build translated texts for common messages, and the inMainMenu flag they
 * share persists between calls.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[System.Serializable]
public class DefferentSprite
{
    public Sprite bk;
    public Sprite closebutton;
    public Sprite buttonLeft, buttonRight, buttonMid;
}

public class UI_promptBox : MonoBehaviour
{
    public delegate void onClose ();
    
    /// <summary>
    /// Raised by hide before the dialog closes, so it fires on every close that goes through hide.
    /// </summary>
    public event onClose closeListener;

    public GameObject promptBox;
    public GameObject resourceObjects;
    public Translatable tittle;
    public Translatable context;
    public Button btn;
    public Button btn_backup;
    public Translatable btnStr;

    public Image resourceIcon;
    public Text  resourceAmount;

    public Animator animator;

    static Action aml;
    

    /// <summary>
    /// Starts true and is written only by LackGems; the value then stays for every later Show, hide
    /// and OnDisable on this instance.
    /// </summary>
    bool inMainMenu = true;


    public void Update()
    {
        if (animator != null)
        {
            // Unscaled time lets the dialog animate even while Time.timeScale is 0, for example
            // during a pause.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }
    public void Show(string titleStr,string contentStr,string btnStr, Action callback = null)
    {
        // Text-button form: shows the label, hides the cost panel and chooses the display route
        // from inMainMenu.
        this.btnStr.gameObject.SetActive(true);
        if (resourceObjects != null)
        {
            resourceObjects.gameObject.SetActive(false);
        }
        SetBtnOnClick(callback);
        this.btnStr.SetText(btnStr);
        tittle.SetText(titleStr);
        context.SetText(contentStr);
                   
        if(inMainMenu)
        {
            SceneSingleton<UIManage>.Instance.ShowPromptBox();
        }
        else
        {
            // Last sibling draws on top of the other UI children; the back button is bound to hide
            // while it is shown.
            transform.SetAsLastSibling();
            promptBox.SetActive(true);
            SceneSingleton<BackButtonManager>.Instance.SetBackButtonAction(hide);
        }
    }
    void OnDisable()
    {
        // Undoes what the non-menu Show registered, then restores the default button layout that
        // LackCoins shifts.
        if(!inMainMenu)
        {
            SceneSingleton<BackButtonManager>.Instance.RemoveBackButtonAction(hide);
        }
        RectTransform rt=btn.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, -135);
        btn_backup.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Cost form: the click hands costPair.Second to callback, and display always goes through
    /// UIManage whatever inMainMenu is, with no back button action registered.
    /// </summary>
    public void Show(string titleStr,string contextStr,Pair<ResourceType,int> costPair,Action<int> callback)
    {
        btnStr.gameObject.SetActive(false);
        if (resourceObjects != null)
        {
            resourceObjects.gameObject.SetActive(true);
        }
        resourceIcon.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetResourceSprite( costPair.First );
        resourceAmount.text = costPair.Second.ToString();

        tittle.SetText(titleStr);
        context.SetText(contextStr);

        SetBtnOnClick(callback,costPair.Second);
        SceneSingleton<UIManage>.Instance.ShowPromptBox();
    }


    public void SetBtnOnClick(Action callback)
    {
        // Clearing first keeps one handler per Show; hide runs before the callback, so
        // closeListener fires first, and a null callback only closes.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(()=>
        {
            hide();
            if(callback!=null)
                callback();
        });
        btn.gameObject.SetActive(true);
    }

    public void SetBtnOnClick(Action<int> callback,int parameter)
    {
        // Unlike the other overload, callback is invoked without a null check, with parameter
        // captured at setup time.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            hide();
            callback(parameter);
        });
        btn.gameObject.SetActive(true);
    }

    public void hide()
    {
        if (closeListener != null)
        {
            closeListener();
        }
        // Outside the main menu, deactivating the object also runs OnDisable, which unregisters
        // the back action.
        if (inMainMenu)
        {
            SceneSingleton<UIManage>.Instance.HidePromptBox();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    #region 常用功能

    public void OrdinaryMsgHint(string titleStr,string contentStr)
    {
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr);
    }

    public void OffLine()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.NetworkError");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.NetworkError");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr);
    }

    public void OffLine(Action callback)
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.NetworkError");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.NetworkError");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr, callback);
    }

    public void NoEquipmentBoss()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.NoEquipmentBoss");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.NoEquipmentBoss");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.NoEquipmentBoss");
        // The method group binds to the UIManage instance that exists when Show is called, not at
        // click time.
        Show(titleStr, contentStr, btnStr, SceneSingleton<UIManage>.Instance.ShowSelectBossView);
    }

    public void NotHaveBoss()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.NoHaveBoss");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.NoHaveBoss");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.NoHaveBoss");
        Show(titleStr, contentStr, btnStr, SceneSingleton<UIManage>.Instance.ShowSelectBossView);
        
    }

    public void LackCard()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.LackCard");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.LackCard");
        string btnStr = Translatable.GetTranslation("UI.Common.OK");
        Show(titleStr, contentStr, btnStr);
    }
    public void LackGems(bool inMainMenu=true)
    {
        // Persists past this call: later prompts follow the same route until LackGems runs again.
        this.inMainMenu = inMainMenu;
        string titleStr = Translatable.GetTranslation("PromptBox.Title.LackGems");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.LackGems");
        // The main menu offers a button to the gem shop, and elsewhere just OK.
        string btnStr = Translatable.GetTranslation(inMainMenu ? "PromptBox.Btn.GoShop" : "UI.Common.OK");

        if (inMainMenu)
        {
            Show(titleStr, contentStr, btnStr, SceneSingleton<UIManage>.Instance.OpenGemShop);
        }
        else
        {
            Show(titleStr, contentStr, btnStr);
        }
    }

    public void LackCoins(Action<int> callback, int coinsMissing, int gemAmount)
    {
        RectTransform rt = btn.GetComponent<RectTransform>();
        // Moves the main button left to make room for the backup button; OnDisable moves it back
        // to (0, -135).
        rt.anchoredPosition = new Vector2(-120, -135);

        btn_backup.onClick.RemoveAllListeners();
        // The backup button always closes, but opens the gem shop only when inMainMenu is true.
        btn_backup.onClick.AddListener(() =>
        {
            hide();
            if (inMainMenu)
            {
                SceneSingleton<UIManage>.Instance.OpenGemShop();
            }
        });
        btn_backup.gameObject.SetActive(true);

        string titleStr = Translatable.GetTranslation("PromptBox.Title.LackCoins");
        string contentStr = Translatable.GetTranslationWithParameter("PromptBox.Content.LackCoins", coinsMissing);
        // The main button pays gemAmount gems: the callback receives gemAmount, while coinsMissing
        // only fills the text.
        Show(titleStr, contentStr, Pair.Of(ResourceType.GEMS, gemAmount), callback);
    }
    /// <summary>
    /// 购买次数不足的提示
    /// </summary>
    public void BuyStrengthErrorOfTimes()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.BuyStrengthError");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.BuyStrengthError");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr);
    }
    /// <summary>
    /// 购买金币次数不足
    /// </summary>
    public void CoinCardDealErrorOfTimes()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.CoinCardDealError");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.CoinCardDealError");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr);
    }

    public void LackLevelChallengesTimes()
    {
        string titleStr = Translatable.GetTranslation("PromptBox.Title.LackLevelChallengesTimes");
        string contentStr = Translatable.GetTranslation("PromptBox.Content.LackLevelChallengesTimes");
        string btnStr = Translatable.GetTranslation("PromptBox.Btn.Confirm");
        Show(titleStr, contentStr, btnStr);
    }

    public void WatchADsFailed(Action callback = null)
    {
        string titleStr = Translatable.GetTranslation("UI.Common.Notice");
        string contentStr = Translatable.GetTranslation("UI.WatchADs.Failed_Content");
        string btnStr = Translatable.GetTranslation("UI.Common.OK");
        Show(titleStr, contentStr, btnStr, callback);
    }

    public void PurchaseFailed_RefreshReceipt()
    {
        string titleStr = Translatable.GetTranslation("UI.Common.Notice");
        string contentStr = Translatable.GetTranslation("PromptBox.NeedRefreshReceipt.Content");
        string btnStr = Translatable.GetTranslation("UI.Common.Retry");
        // The empty callback means Retry only closes the dialog.
        Show(titleStr, contentStr, btnStr, () => {
        });
    }
    #endregion
}
