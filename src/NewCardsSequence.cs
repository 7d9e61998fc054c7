/*
 * Runs the card-opening scene: it spawns one unopened stone per drawn card at fixed anchors and
 * waits until every stone has been opened, then shows a continue button that ends the sequence.
 * cardStones holds every spawned stone for the final cleanup, while activeCardStones holds only
 * unopened ones. Each stone's opened callback removes it from that set, and the set becoming empty
 * is what reveals the continue button. The back button is disabled from ShowCardOpenSequence until
 * SequenceDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



public class NewCardsSequence : BasicInputReceiver
{
    public delegate void NewCardsShownSequenceStarted();

    public event NewCardsShownSequenceStarted NewCardsShownSequenceStartedListeners;

    public CameraShakeController camShake;

    public CardPrefabsList cardPrefabs;

    public UnopenedCard unopenedCardPrototypeCommonRareEpic;
    public UnopenedCard unopenedCardPrototypeLegendary;
    public UnopenedCard unopenedCardPrototypeUltimate;

    public Transform[] cardPositionOneOrThreeCards;
    public Transform[] cardPositionTwoCards;

    public float delayBetweenCardSpawn = 0.25f;
    public float timeToShowClickHint = 5.0f;

    public BasicUIButton continueButton;

    protected HashSet<UnopenedCard> cardStones = new HashSet<UnopenedCard>();
    protected HashSet<UnopenedCard> activeCardStones = new HashSet<UnopenedCard>();

    protected System.Action onAllCardsOpened;
    protected System.Action onSequenceDone;
    protected List<CardDefinition> mHeroCards;

    /// <summary>
    /// Counts down in CardHintLoop and is reset to timeToShowClickHint on each stone click.
    /// </summary>
    protected float cardHintTimer = 0;

    public bool IsSequenceActive
    {
        get
        {
            // Follows the object's own active flag, which ShowCardOpenSequence sets and
            // SequenceDone clears.
            return gameObject.activeSelf;
        }
    }

    public void ShowCardOpenSequence(List<CardDefinition> cards, System.Action onSequenceDoneCallback=null, System.Action onAllCardsOpenedCallback=null)
    {
        // Activation has to come before StartCoroutine below, because Unity will not start a
        // coroutine on an inactive GameObject.
        gameObject.SetActive(true);
        SceneSingleton<BackButtonManager>.Instance.BackButtonDisabled = true;
        if (NewCardsShownSequenceStartedListeners != null)
        {
            NewCardsShownSequenceStartedListeners();
        }

		onSequenceDone = onSequenceDoneCallback;
		onAllCardsOpened = onAllCardsOpenedCallback;

        // With an empty list only an error is logged and no stones are spawned.
        if (cards.Count > 0)
        {
			StartCoroutine(CardOpenSequence(cards));
        }
		else
		{
			DebugUtil.Error("no card to open");
		}
        SoundManager<MenuSoundManager>.instance.PlayBGM(BGMType.CardOpening);
    }

    public void CardStoneDestroyed(UnopenedCard card)
    {
        // The card face's data is revealed only once its stone opens; the face is expected to
        // carry a BasicCardInfo.
        BasicCardInfo cardInfo = card.CardFront.GetComponent<BasicCardInfo>();
        cardInfo.ShowCardData(true);

        activeCardStones.Remove(card);

        // The last stone to open triggers the continue button.
        if (activeCardStones.Count == 0)
        {
            AllCardsVisible();
        }

        RelocateCardTapHint();
    }

    protected void CardStoneClicked(UnopenedCard card)
    {
        cardHintTimer = timeToShowClickHint;
    }

    protected void RelocateCardTapHint()
    {
        if (activeCardStones.Count == 0)
        {
            return;
        }

        var enumerator = activeCardStones.GetEnumerator();
        enumerator.MoveNext();

    }

    protected IEnumerator CardHintLoop()
    {
        cardHintTimer = timeToShowClickHint;

        while (activeCardStones.Count > 0)
        {
            cardHintTimer -= Time.deltaTime;

            yield return null;
        }
    }

    protected IEnumerator CardOpenSequence(List<CardDefinition> cards)
    {
        yield return StartCoroutine(SpawnCardStones(cards));
    }
    protected IEnumerator SpawnCardStones(List<CardDefinition> cards)
    {
        int cardsCount = cards.Count;
        // Clears stones left under any anchor, covering indices 0-1 of the two-card anchors and
        // 0-2 of the one-or-three anchors, so each array needs at least that many entries.
        for (int k = 0; k < 3; k++)
        {
            UnopenedCard card;
            if (k < 2)
            {
                card = cardPositionTwoCards[k].GetComponentInChildren<UnopenedCard>();
                if(card!=null)
                    Destroy(card.gameObject);
            }
            card = cardPositionOneOrThreeCards[k].GetComponentInChildren<UnopenedCard>();
            if(card!=null)
                Destroy(card.gameObject);
        }
        for (int i = 0; i < cardsCount; i++)
        {
            // Random.Range with int bounds excludes the upper bound, so this draws without
            // replacement and empties the caller's list; cardsCount was saved beforehand, so the
            // loop still runs once per original card.
            int cardindex = Random.Range(0,cards.Count);
            CardDefinition card = cards[cardindex]; 
            cards.RemoveAt(cardindex);
            UnopenedCard unopenedCardPrototype = null;
            // Only Common, Rare and Epic select a prototype here; for any other type it stays
            // null.
            switch (card.Type)
            {
                case CardDefinition.CardType.Common:
                case CardDefinition. CardType.Rare:
                case CardDefinition.CardType.Epic:
                    unopenedCardPrototype = unopenedCardPrototypeCommonRareEpic;
                    break;
            }

            UnopenedCard cardStone;
            // Exactly two cards use the two-card anchors; one or three cards use the other set,
            // with card i going to anchor i, so a single card takes anchor 0.
            if (cardsCount != 2)
            {
                cardStone = Instantiate(unopenedCardPrototype, cardPositionOneOrThreeCards[i].position, cardPositionOneOrThreeCards[i].rotation);
                cardStone.transform.parent = cardPositionOneOrThreeCards[i];
            }
            else
            {
                cardStone = Instantiate(unopenedCardPrototype, cardPositionTwoCards[i].position, cardPositionTwoCards[i].rotation);
                cardStone.transform.parent = cardPositionTwoCards[i];
            }

            cardStone.SetAndRegisterInputParent(this);
            // The same LotteryCardItem is registered with showCardsScript and handed to the stone,
            // which reports opening and clicks through the two callbacks below.
            LotteryCardItem cardInfo = LotteryCardItem.CreateCardFromDefinition(card.ID, cardPrefabs);
            SceneSingleton<UIManage>.Instance.showCardsScript.AddCard(cardInfo);
            cardStone.Setup(card, camShake,cardInfo);
            cardStone.CardOpenedCallback = CardStoneDestroyed;
            cardStone.CardClickedCallback = CardStoneClicked;
            cardStone.Show();

            cardStones.Add(cardStone);
            activeCardStones.Add(cardStone);

            // WaitForSeconds runs on scaled time and staggers the spawns by delayBetweenCardSpawn.
            yield return new WaitForSeconds(delayBetweenCardSpawn);
        }
    }

    protected void AllCardsVisible()
    {
        continueButton.gameObject.SetActive(true);

        // Removing before adding keeps exactly one ContinueClicked subscription if this runs more
        // than once.
        continueButton.InputReceiverClickedListeners -= ContinueClicked;
        continueButton.InputReceiverClickedListeners += ContinueClicked;

        if (onAllCardsOpened != null)
        {
            onAllCardsOpened();
        }
    }
    protected void ContinueClicked(BasicInputReceiver ir)
    {
        continueButton.gameObject.SetActive(false);
        SequenceDone();
    }
    protected void SequenceDone()
    {
        SoundManager<MenuSoundManager>.instance.PlayBGM(BGMType.Mainmenu);
        foreach (UnopenedCard card in cardStones)
        {
            Destroy(card.gameObject);
        }

        cardStones.Clear();

        SceneSingleton<BackButtonManager>.Instance.BackButtonDisabled = false;

        // Deactivated before any rerun, since ShowCardOpenSequence turns it back on.
        gameObject.SetActive(false);

        // When mHeroCards is set, the sequence reruns on those cards and passes onSequenceDone
        // along, so the original callback fires only after the second run; onAllCardsOpened is not
        // passed and becomes null.
        if (mHeroCards != null)
        {
            ShowCardOpenSequence(mHeroCards, onSequenceDone);
        }
        else if(onSequenceDone!=null)
        {
            onSequenceDone();
        }
    }
}
