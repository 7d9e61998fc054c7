using UnityEngine;

/// <summary>
/// The list of the cards just won (UIManage.showCardsScript): each card the opening sequence makes
/// is put under content, in the order won.
/// </summary>
public class UI_ShowCards : MonoBehaviour
{
    public Transform content;

    public void AddCard(LotteryCardItem card)
    {
        if (card == null)
        {
            return;
        }
        card.transform.SetParent(content != null ? content : transform);
        card.transform.ResetLocalTransform();
    }
}
