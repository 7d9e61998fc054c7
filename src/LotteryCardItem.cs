using UnityEngine;

/// <summary>
/// A card won in the lottery, made from its definition: the front (the card's face, with its
/// BasicCardInfo filled in) and the back of its card type, from a CardPrefabsList. It starts face
/// down; ShowFront turns it over.
/// </summary>
public class LotteryCardItem : MonoBehaviour
{
    public CardDefinition Definition { get; private set; }

    public GameObject CardFront { get; private set; }

    public GameObject CardBack { get; private set; }

    /// <summary>
    /// Null, with an error logged, for an id with no card definition.
    /// </summary>
    public static LotteryCardItem CreateCardFromDefinition(string cardId, CardPrefabsList prefabs)
    {
        CardDefinition def = CardDefinitions.GetDefinitionForCardId(cardId);
        if (def == null)
        {
            Logger.Error("no card definition for lottery card " + cardId);
            return null;
        }
        CardPrefabsList.CardPrefab prefab = prefabs.GetPrefabForCardType(def.Type);

        LotteryCardItem item = new GameObject("LotteryCard_" + cardId).AddComponent<LotteryCardItem>();
        item.Definition = def;
        item.CardFront = Instantiate(prefab.cardFrontSide);
        item.CardFront.transform.SetParent(item.transform);
        item.CardFront.transform.ResetLocalTransform();
        BasicCardInfo info = item.CardFront.GetComponent<BasicCardInfo>();
        if (info != null)
        {
            info.SetData(def);
        }
        item.CardBack = Instantiate(prefab.cardBackSide);
        item.CardBack.transform.SetParent(item.transform);
        item.CardBack.transform.ResetLocalTransform();
        item.ShowFront(false);
        return item;
    }

    public void ShowFront(bool show)
    {
        CardFront.SetActive(show);
        CardBack.SetActive(!show);
    }
}
