using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The card detail view: the name and level of one card and its attributes at that level, the run
/// attributes of a player card (4) or the boss attributes of a boss card (3), one text each.
/// </summary>
public class UI_CardMsg : MonoBehaviour
{
    public Text cardName;
    public Text cardLevel;
    public Text[] attributes;

    public void SetView(string cardId, bool playerCard)
    {
        GameState state = Singleton<GameState>.Instance;
        int level = state.GetCardLevel(cardId);
        cardName.text = Translatable.GetTranslation(GameDatas.cards.GetCardDefinition(cardId).Name);
        cardLevel.text = level.ToString();
        for (int i = 0; i < attributes.Length; i++)
        {
            bool shown = i < (playerCard ? 4 : 3);
            attributes[i].gameObject.SetActive(shown);
            if (shown)
            {
                attributes[i].text = state.CalculateCardAttribute(cardId, i, level, !playerCard).ToString();
            }
        }
    }
}
