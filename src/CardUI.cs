using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of a card list: its face (the run face for the player's cards, the boss face for boss
/// cards), its level, the sign of a card not looked at yet (slot_open) and the sign of an equipped
/// card. A tap on a card of the ready screen opens the ready screen's card popup on it.
/// </summary>
public class CardUI : MonoBehaviour
{
    public enum InScene
    {
        Ready
    }

    public Image cardImage;
    public Text levelText;
    public GameObject isNewSign;
    public GameObject equipSign;
    public Button button;

    private string cardId;
    private InScene scene;
    private bool playerCard;

    private void Awake()
    {
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    /// <summary>
    /// playerCard is true for the run cards, false for the boss (PvP) cards.
    /// </summary>
    public void SetCardUI(string id, InScene inScene, bool isPlayerCard)
    {
        cardId = id;
        scene = inScene;
        playerCard = isPlayerCard;
        CardDefinition def = GameDatas.cards.GetCardDefinition(id);
        if (def != null && cardImage != null)
        {
            cardImage.sprite = playerCard ? def.GetCardFace() : def.GetBossCardFace();
        }
        CardManage.Card card = Singleton<GameState>.Instance.cardManage.GetCard(id);
        if (isNewSign != null)
        {
            isNewSign.SetActive(card != null && card.slot_open);
        }
        UpGradeReset();
        ResetEquipState();
        gameObject.SetActive(true);
    }

    public void HideIsNewSign()
    {
        if (isNewSign != null)
        {
            isNewSign.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the card's level again, after an upgrade.
    /// </summary>
    public void UpGradeReset()
    {
        if (levelText != null)
        {
            levelText.text = Singleton<GameState>.Instance.cardManage.GetCardLevel(cardId).ToString();
        }
    }

    /// <summary>
    /// Shows whether the card is in the loadout it belongs to (run cards or boss cards).
    /// </summary>
    public void ResetEquipState()
    {
        if (equipSign != null)
        {
            equipSign.SetActive(IsEquipped());
        }
    }

    public void OnClick()
    {
        if (scene != InScene.Ready || !SceneSingletonRequireExisting<UI_CheckpointsReady>.DoesInstanceExist)
        {
            return;
        }
        UI_CheckpointsReady ready = SceneSingletonRequireExisting<UI_CheckpointsReady>.Instance;
        // The popup shows a copy of this card; the copy does not take taps.
        GameObject copy = Instantiate(gameObject);
        CardUI copyCard = copy.GetComponent<CardUI>();
        if (copyCard.button != null)
        {
            copyCard.button.interactable = false;
        }
        ready.StartCoroutine(ready.CardOnClick(copy, cardId, IsEquipped(), CanUpLevel(), transform));
    }

    private bool IsEquipped()
    {
        GameState state = Singleton<GameState>.Instance;
        return playerCard ? state.CurrentCards.Contains(cardId) : state.CurrentBossCards.Contains(cardId);
    }

    /// <summary>
    /// An owned card can be upgraded while the upgrade table has a cost for its level.
    /// </summary>
    private bool CanUpLevel()
    {
        CardDefinition def = GameDatas.cards.GetCardDefinition(cardId);
        int level = Singleton<GameState>.Instance.cardManage.GetCardLevel(cardId);
        return def != null && level > 0 && GameDatas.cards.GetCardUpgradeCost(def.Type, level) != null;
    }
}
