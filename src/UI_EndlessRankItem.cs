using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a ranking (endless or match): the place, the player's name, and for the first three
/// the medal sprite in place of the number. An unranked row (rank 0 or below) shows "-".
/// </summary>
public class UI_EndlessRankItem : MonoBehaviour
{
    public Text rankText;
    public Text nameText;
    public Image medalImage;
    public GameObject highlightObject;

    public void SetView(RankingInfo entry, Sprite medal, int rank, bool highlight)
    {
        nameText.text = entry == null ? string.Empty : entry.name;
        rankText.text = rank > 0 ? rank.ToString() : "-";
        rankText.gameObject.SetActive(medal == null);
        medalImage.sprite = medal;
        medalImage.gameObject.SetActive(medal != null);
        if (highlightObject != null)
        {
            highlightObject.SetActive(highlight);
        }
    }
}
