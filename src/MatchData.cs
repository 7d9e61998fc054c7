/*
 * Plain data types for the arena. RankingInfo is one ranked player's public profile, and
 * RankingPlayerInfo adds that player's boss and boss cards. PVPRecord is one match result, built
 * from a server log entry or filled in by the caller. Both ranking types sort by rank number
 * ascending.
 */
using Monsu.JSON;
using System;
using System.Collections.Generic;

public class RankingPlayerInfo : IComparable<RankingPlayerInfo>
{
    public string bossId;

    public int bossLevel;

    /// <summary>
    /// Maps card id to level. Each instance starts with its own dictionary.
    /// </summary>
    public Dictionary<string, int> bossCards = new Dictionary<string, int>();

    public RankingInfo rankInfo;

    public RankingPlayerInfo()
    {
        this.rankInfo = new RankingInfo();
        this.bossId = string.Empty;
    }

    /// <summary>
    /// Keeps the given object itself, not a copy, and a null argument gets a fresh empty
    /// RankingInfo. bossId is left null here.
    /// </summary>
    public RankingPlayerInfo(RankingInfo info)
    {
        if (info == null)
        {
            this.rankInfo = new RankingInfo();
            return;
        }
        this.rankInfo = info;
    }

    /// <summary>
    /// Deep copy: the card dictionary and RankingInfo are new objects, so changes on one side do
    /// not reach the other. o must be non-null.
    /// </summary>
    public RankingPlayerInfo(RankingPlayerInfo o)
    {
        this.bossId = o.bossId;
        this.bossLevel = o.bossLevel;
        this.bossCards = new Dictionary<string, int>(o.bossCards);
        this.rankInfo = new RankingInfo(o.rankInfo);
    }

    /// <summary>
    /// Sorts ascending by rank. A null other sorts before this one because this compares as
    /// greater.
    /// </summary>
    public int CompareTo(RankingPlayerInfo otherInfo)
    {
        if (otherInfo == null)
        {
            return 1;
        }
        return this.rankInfo.rank.CompareTo(otherInfo.rankInfo.rank);
    }
}

public class RankingInfo : IComparable<RankingInfo>
{
    public string name;

    public int userID;

    public int rank;

    public string avatar;

    public string country;

    public RankingInfo()
    {
        this.name = string.Empty;
        this.userID = 0;
        this.rank = 0;
        this.avatar = string.Empty;
        this.country = string.Empty;
    }

    public RankingInfo(string _name, int _userID, int _rank, string _avatar, string _country)
    {
        this.name = _name;
        this.userID = _userID;
        this.rank = _rank;
        this.avatar = _avatar;
        this.country = _country;
    }

    /// <summary>
    /// Field-by-field copy. Strings are immutable, so the copy is independent. o must be non-null.
    /// </summary>
    public RankingInfo(RankingInfo o)
    {
        this.name = o.name;
        this.userID = o.userID;
        this.rank = o.rank;
        this.avatar = o.avatar;
        this.country = o.country;
    }

    public int CompareTo(RankingInfo otherInfo)
    {
        if (otherInfo == null)
        {
            return 1;
        }
        return this.rank.CompareTo(otherInfo.rank);
    }
}

public class PVPRecord
{
    public bool win;

    public string opponentName;

    public string opponentAvatar;

    public int opponentId;

    public int rankDelta;

    public int coinDelta;

    public int pointDelta;

    public int lolipopDelta;

    public DateTime matchTime;

    public TimeSpan usedTime;

    public bool defense;

    public PVPRecord()
    {
    }

    /// <summary>
    /// Reads one server log entry. Missing keys keep the field defaults: false, null or 0.
    /// </summary>
    public PVPRecord(JSONObject obj)
    {
        if (obj.ContainsKey("time"))
        {
            string str = obj.GetString("time");
            // An unparseable time leaves matchTime at DateTime.MinValue, since TryParse writes its
            // out value on failure too.
            DateTime.TryParse(str, out this.matchTime);
        }
        if (obj.ContainsKey("type"))
        {
            // Type 1 gives defense false; any other type number gives true.
            this.defense = ((int)obj.GetNumber("type") == 1 ? false : true);
        }
        if (obj.ContainsKey("result"))
        {
            // Only result 1 sets win true; every other value leaves it false.
            this.win = ((int)obj.GetNumber("result") == 1 ? true : false);
        }
        if (obj.ContainsKey("delta"))
        {
            // "delta" fills rankDelta. The coin, point and lolipop deltas are not read from log
            // entries.
            this.rankDelta = (int)obj.GetNumber("delta");
        }
        if (obj.ContainsKey("oppoId"))
        {
            this.opponentId = (int)obj.GetNumber("oppoId");
        }
        if (obj.ContainsKey("oppoName"))
        {
            this.opponentName = obj.GetString("oppoName");
        }
        if (obj.ContainsKey("oppoAvatar"))
        {
            this.opponentAvatar = obj.GetString("oppoAvatar");
        }
    }
}
