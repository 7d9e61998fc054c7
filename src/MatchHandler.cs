using System.Linq;

/// <summary>
/// The matches' rankings. The profile keeps one per player.
/// </summary>
public class MatchHandler
{
    /// <summary>
    /// The player's place in the current match's ranking; 0 while unranked.
    /// </summary>
    public int myRank;

    public RankingInfo userRankEntry = new RankingInfo();

    /// <summary>
    /// The first three of the ranking, best first.
    /// </summary>
    public RankingInfo[] RankTopThree = new RankingInfo[0];

    /// <summary>
    /// Every row of the ranking, best first.
    /// </summary>
    public RankingInfo[] RankList = new RankingInfo[0];

    /// <summary>
    /// Fetches the match ranking: {myRank, me, tops[]}, each entry {rank, userId, name, avatar,
    /// country}. On success it is loaded before the callback gets true; on failure the callback
    /// gets false and the ranking stays as it was.
    /// </summary>
    public void GetMatchTops(System.Action<bool> callback)
    {
        GenericRequest request = new GenericRequest("match/tops");
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            bool success = NetworkRequestHandler.CheckResponse(json);
            if (success)
            {
                this.myRank = (int)json.GetNumber("myRank");
                this.userRankEntry = ClassicHandler.ReadEntry(json.GetObject("me"));
                this.RankList = ClassicHandler.ReadEntries(json.GetArray("tops"));
                this.RankTopThree = this.RankList.Take(3).ToArray();
            }
            callback(success);
        });
    }
}
