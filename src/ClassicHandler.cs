using System.Linq;

/// <summary>
/// The classic (endless) mode's rankings. The profile keeps one per player.
/// </summary>
public class ClassicHandler
{
    /// <summary>
    /// The player's place in the ranking of the map last fetched; 0 while unranked.
    /// </summary>
    public int myRank;

    public RankingInfo userRankEntry = new RankingInfo();

    /// <summary>
    /// The first three of the ranking, best first.
    /// </summary>
    public RankingInfo[] endlessRankTop = new RankingInfo[0];

    /// <summary>
    /// Every row of the ranking, best first.
    /// </summary>
    public RankingInfo[] endlessRankList = new RankingInfo[0];

    /// <summary>
    /// Fetches the endless ranking of one map (counted from 1): {myRank, me, tops[]}, each entry
    /// {rank, userId, name, avatar, country}. The callback runs once the answer is loaded, and only
    /// on success.
    /// </summary>
    public void EndlessTops(System.Action callback, int map)
    {
        GenericRequest request = new GenericRequest("classic/tops", new System.Collections.Generic.List<Pair<string, JSONValue>>()
        {
            Pair.Of<string, JSONValue>("map", new JSONValue(map))
        });
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            if (!NetworkRequestHandler.CheckResponse(json))
            {
                return;
            }
            this.myRank = (int)json.GetNumber("myRank");
            this.userRankEntry = ReadEntry(json.GetObject("me"));
            this.endlessRankList = ReadEntries(json.GetArray("tops"));
            this.endlessRankTop = this.endlessRankList.Take(3).ToArray();
            callback();
        });
    }

    /// <summary>
    /// A ranking entry of the server's answer; a missing entry reads as a blank one.
    /// </summary>
    internal static RankingInfo ReadEntry(JSONObject entry)
    {
        if (entry == null)
        {
            return new RankingInfo();
        }
        return new RankingInfo(entry.GetString("name"), (int)entry.GetNumber("userId"), (int)entry.GetNumber("rank"),
            entry.GetString("avatar"), entry.GetString("country"));
    }

    /// <summary>
    /// The entries, sorted by rank.
    /// </summary>
    internal static RankingInfo[] ReadEntries(JSONArray entries)
    {
        System.Collections.Generic.List<RankingInfo> list = new System.Collections.Generic.List<RankingInfo>();
        if (entries != null)
        {
            foreach (JSONValue entry in entries)
            {
                list.Add(ReadEntry(entry.Obj));
            }
        }
        list.Sort();
        return list.ToArray();
    }
}
