using UnityEngine;

/// <summary>
/// The full ranking (UIManage.endlessRankView): one row per player of the endless or the match
/// ranking as last fetched, the first three with their medal and the player's own row highlighted.
/// </summary>
public class UI_EndlessRankView : MonoBehaviour
{
    public UI_EndlessRankItem rankItemPrefab;
    public Transform rankList;
    public Sprite[] topRankSprite;

    /// <summary>
    /// The old rows go at the end of the frame (Destroy is deferred).
    /// </summary>
    public void SetView(bool classic)
    {
        foreach (UI_EndlessRankItem old in rankList.GetComponentsInChildren<UI_EndlessRankItem>(true))
        {
            Destroy(old.gameObject);
        }
        GameState state = Singleton<GameState>.Instance;
        RankingInfo[] entries = classic ? state.classicHandler.endlessRankList : state.matchHandler.RankList;
        RankingInfo me = classic ? state.classicHandler.userRankEntry : state.matchHandler.userRankEntry;
        foreach (RankingInfo entry in entries)
        {
            UI_EndlessRankItem row = Instantiate(rankItemPrefab);
            row.transform.SetParent(rankList);
            row.transform.ResetLocalTransform();
            row.SetView(entry, entry.rank > 0 && entry.rank < 4 ? topRankSprite[entry.rank - 1] : null, entry.rank, entry.userID == me.userID);
        }
    }
}
