using System.Collections.Generic;

/// <summary>
/// The player's cards: level, fragments and the slot_open flag, which marks a card the player has
/// not looked at yet. A card that is not owned has level 0.
/// </summary>
public class CardManage
{
    private Dictionary<string, CardManage.Card> AllCard;

    public CardManage()
    {
        this.AllCard = new Dictionary<string, CardManage.Card>();
    }

    /// <summary>
    /// A card that is already there is replaced by the new values.
    /// </summary>
    public void AddCard(string id, int lv, int frags, bool slotOpen)
    {
        this.AllCard[id] = new CardManage.Card(id, lv, frags, slotOpen);
    }

    public List<CardManage.Card> GetAllCard()
    {
        return new List<CardManage.Card>(this.AllCard.Values);
    }

    /// <summary>
    /// Null for a card that is not owned.
    /// </summary>
    public CardManage.Card GetCard(string id)
    {
        CardManage.Card card;
        return (id != null && this.AllCard.TryGetValue(id, out card)) ? card : null;
    }

    public int GetCardLevel(string id)
    {
        CardManage.Card card = this.GetCard(id);
        return card == null ? 0 : card.cardLv;
    }

    public void InitCard()
    {
        this.AllCard.Clear();
    }

    public class Card
    {
        public string cardId;

        public int cardLv;

        public int frags;

        public bool slot_open;

        public Card(string id, int lv, int frags, bool slotOpen)
        {
            this.cardId = id;
            this.cardLv = lv;
            this.frags = frags;
            this.slot_open = slotOpen;
        }
    }
}
