/*
 * Maps each card type to its front and back prefab pair: Awake copies the serialized array into a
 * dictionary, and GetPrefabForCardType looks types up there.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardPrefabsList : MonoBehaviour
{
    [System.Serializable]
    public class CardPrefab
    {
        public CardDefinition.CardType cardType;

        public GameObject cardFrontSide;
        public GameObject cardBackSide;
    }

    public CardPrefab[] cardPrefabs;
    protected Dictionary<CardDefinition.CardType, CardPrefab> prefabDict = new Dictionary<CardDefinition.CardType, CardPrefab>();

    private void Awake()
    {
        foreach (CardPrefab prefab in cardPrefabs)
        {
            // A type listed twice makes Add throw here, and a type never listed makes the lookup
            // throw KeyNotFoundException.
            prefabDict.Add(prefab.cardType, prefab);
        }
    }

    public CardPrefab GetPrefabForCardType(CardDefinition.CardType type)
    {
        return prefabDict[type];
    }
}
