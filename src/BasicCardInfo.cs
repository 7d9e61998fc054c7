/*
 * Fills a card view from a CardDefinition and keeps a row of star indicators whose count matches
 * the card's level. SetData clamps the level, sets Definition, writes the name, the ID and any
 * custom description, then rebuilds the stars and toggles the new tag. The stars must come after
 * the Definition assignment, because a level of -1 makes them look up the stored level by that
 * card's ID. The star coroutines replay animations on the indicators that
 * SetupCardAmountIndicators created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicCardInfo: MonoBehaviour
{
    [AllowedAsNullInInspector]
    public UnityEngine.UI.Text descriptionText;
    [AllowedAsNullInInspector]
    public UnityEngine.UI.Text nameText;
    [AllowedAsNullInInspector]
    public UnityEngine.UI.Text indexText;

    public Renderer cardPicture;

    public BoundingBox cardCountIndicatorPrototype;
    public GameObject newTag;
    public GameObject lockObject;

    /// <summary>
    /// Backing field for CardLayoutIndex; SetData copies it from the definition's Index.
    /// </summary>
    protected int currentIndex;
    /// <summary>
    /// Indicator clones in creation order: new ones are appended at the end and surplus ones are
    /// removed from index 0.
    /// </summary>
    protected List<BoundingBox> cardCountIndicators = new List<BoundingBox>();
    /// <summary>
    /// Visibility applied by the last SetupCardAmountIndicators pass; when the count is unchanged
    /// it decides whether that pass can be skipped.
    /// </summary>
    protected bool showingIndicators;
    /// <summary>
    /// Null until ShowCustomDescription sets it, after which it stays in effect for later
    /// SetupDescription calls, including those made by SetData.
    /// </summary>
    protected string customDescription;

    public int CardLayoutIndex
    {
        get { return currentIndex; }
        private set { currentIndex = value; }
    }

    public CardDefinition Definition
    {
        get; private set;
    }

    public virtual void SetData(CardDefinition def, int level = -1)
    {
        // A -1 passes through unchanged whenever the maximum is at least -1, and it later tells
        // SetupCardAmountIndicators to look the level up itself.
        level = Mathf.Min(level, Singleton<GameState>.Instance.GetCardsMaxLevel());
        Definition = def;

        if (nameText != null)
        nameText.text = Translatable.GetTranslation(def.Name); // Name is a translation key, as the other screens read it.

        SetupDescription(level);

        if (indexText != null)
        indexText.text = def.ID;
        CardLayoutIndex = def.Index;

        SetupCardAmountIndicators(true, level);
        // The new tag shows only when this card's ID is in the controller's NewCards collection.
        bool isNew = Singleton<GameController>.Instance.NewCards.Contains(def.ID);
        ShowNewCardIndicator(isNew);

        ShowCardData(true);
    }



    /// <summary>
    /// Replays the star animations of the last count stars (all of them when count is larger) and
    /// then waits only for the last one it started. With no stars, or count at most 0, nothing plays.
    /// </summary>
    public System.Collections.IEnumerator AnimateLastStars(int count)
    {
        int endingInd = cardCountIndicators.Count;

        Animation anim = null;
        // Starts count places from the end, floored at 0; e.g. with 5 stars, count 2 replays
        // indices 3 and 4 and count 9 replays all 5.
        for (int k = Mathf.Max(endingInd - count, 0); k < endingInd; k++)
        {
            anim = cardCountIndicators[k].GetComponentInChildren<Animation>();
            if (anim != null)
            {
                anim.Stop();
                anim.Play();
            }
        }

        // anim holds the lookup from the last index only, so if that star has no Animation there
        // is no wait even while earlier stars still play.
        if (anim != null)
        {
            while (anim.isPlaying)
            {
                yield return null;
            }
        }
    }

    public System.Collections.IEnumerator AnimateLastStar()
    {
        // Reads index 0, the oldest surviving indicator, without checking the count, so at least
        // one indicator must exist.
        if (cardCountIndicators[0] != null)
        {
            Animation anim = cardCountIndicators[0].GetComponentInChildren<Animation>();
            if (anim != null)
            {
                anim.Stop();
                anim.Play();
                while (anim.isPlaying)
                {
                    yield return null;
                }
            }
        }
    }

    public void ShowNewCardIndicator(bool val)
    {
        if (newTag == null)
        {
            return;
        }
        newTag.SetActive(val);
    }

    public void SetupCardAmountIndicators(bool show, int cardCount=-1)
    {
        if (cardCountIndicatorPrototype == null)
        {
            return;
        }

        // -1 means use the level stored in GameState for Definition.ID, so Definition must already
        // be set.
        int cardAmount = cardCount == -1 ? Singleton<GameState>.Instance.GetCardLevel(Definition.ID) : cardCount;
        if (cardAmount == cardCountIndicators.Count && showingIndicators == show)
        {
            return;
        }

        int delta = cardAmount - cardCountIndicators.Count;
        if (delta > 0)
        {
            for (int i = 0; i < delta; i++)
            {
                BoundingBox newObj = Instantiate(cardCountIndicatorPrototype);
                newObj.transform.parent = transform;
                cardCountIndicators.Add(newObj);
            }
        }
        else if (delta < 0)
        {
            // Shrinking drops indicators from the front and destroys their GameObjects as well.
            for (int i = 0; i < Mathf.Abs(delta); i++)
            {
                BoundingBox obj = cardCountIndicators[0];
                Destroy(obj.gameObject);
                cardCountIndicators.RemoveAt(0);
            }
        }

        int cardsInd = cardCountIndicators.Count;

        Vector3 orgPos = cardCountIndicatorPrototype.transform.localPosition;
        // Neighbouring indicators are placed 2 × extents.x apart, centred on the prototype's x.
        Vector3 indSize = cardCountIndicatorPrototype.bounds.extents;

        // Centring with e = extents.x: 3 stars give 0 - e·((3-1)/2)·2 = -2e, so they sit at -2e,
        // 0, 2e; 4 stars give -e - 2e = -3e, so -3e, -e, e, 3e; 0 stars give 0 because (0-1)/2
        // truncates to 0.
        float offsetX = cardCountIndicators.Count % 2 == 0 ? -indSize.x : 0;
        offsetX -= indSize.x * ((cardsInd-1) / 2) *2f;

        for (int i = 0; i < cardsInd; i++)
        {
            BoundingBox rune = cardCountIndicators[i];
            // Position and scale are set only when showing; hiding just deactivates each
            // indicator.
            if (show == true)
            {
                Vector3 pos = orgPos;
                pos.x = orgPos.x + offsetX + indSize.x * 2 * i;
                rune.transform.localPosition = pos;
                rune.transform.localScale = cardCountIndicatorPrototype.transform.localScale;
            }
            rune.gameObject.SetActive(show);
        }

        showingIndicators = show;
    }

    public void ShowCustomDescription(string description)
    {
        customDescription = description;
        SetupDescription();
    }

    /// <summary>
    /// The level argument is not read; the text changes only when customDescription is non-null.
    /// </summary>
    public void SetupDescription(int level = -1)
    {
        if (descriptionText == null)
        {
            return;
        }

        if (customDescription != null)
        {
            descriptionText.text = customDescription;
        }
    }

    public void ShowCardData(bool val)
    {
        if (descriptionText != null)
        {
            descriptionText.gameObject.SetActive(val);
        }
    }

    public void SetLock(bool show)
    {
        if (lockObject != null)
        {
            lockObject.SetActive(show);
        }
    }
}
