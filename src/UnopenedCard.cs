using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A won card still closed in its stone. The first tap shakes the camera and, after openTime, breaks
/// the stone: the card's front (CardFront, with its BasicCardInfo) shows, the lottery card it stands
/// for turns face up, and CardOpenedCallback runs. Every tap runs CardClickedCallback.
/// </summary>
public class UnopenedCard : BasicInputReceiver
{
    /// <summary>
    /// The card's front, hidden until the stone opens.
    /// </summary>
    public GameObject CardFront;

    /// <summary>
    /// The closed stone, hidden when it opens.
    /// </summary>
    public GameObject stone;

    public float openTime = 0.5f;

    public Vector3 shakeForces = new Vector3(0.1f, 0.1f, 0f);
    public float shakeAngular = 1.0f;
    public float shakeTime = 0.3f;
    public Vector3 shakeSpeed = new Vector3(20f, 25f, 0f);
    public float shakeAngularSpeed = 20f;

    public Action<UnopenedCard> CardOpenedCallback;
    public Action<UnopenedCard> CardClickedCallback;

    protected bool isOpened;
    protected CameraShakeController camShake;
    protected LotteryCardItem lotteryCard;
    protected bool opening;

    public void Setup(CardDefinition def, CameraShakeController shake, LotteryCardItem cardItem)
    {
        camShake = shake;
        lotteryCard = cardItem;
        isOpened = false;
        opening = false;
        BasicCardInfo info = CardFront.GetComponent<BasicCardInfo>();
        if (info != null)
        {
            info.SetData(def);
            info.ShowCardData(false);
        }
        CardFront.SetActive(false);
        InputReceiverClickedListeners -= Tapped;
        InputReceiverClickedListeners += Tapped;
    }

    /// <summary>
    /// Puts the closed stone on screen.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        if (stone != null)
        {
            stone.SetActive(!isOpened);
        }
    }

    private void Tapped(BasicInputReceiver receiver)
    {
        if (CardClickedCallback != null)
        {
            CardClickedCallback(this);
        }
        if (!isOpened && !opening)
        {
            StartCoroutine(Open());
        }
    }

    private IEnumerator Open()
    {
        opening = true;
        if (camShake != null)
        {
            camShake.Shake(shakeForces, shakeAngular, shakeTime, shakeSpeed, shakeAngularSpeed);
        }
        yield return new WaitForSeconds(openTime);
        if (stone != null)
        {
            stone.SetActive(false);
        }
        CardFront.SetActive(true);
        if (lotteryCard != null)
        {
            lotteryCard.ShowFront(true);
        }
        isOpened = true;
        opening = false;
        if (CardOpenedCallback != null)
        {
            CardOpenedCallback(this);
        }
    }
}
