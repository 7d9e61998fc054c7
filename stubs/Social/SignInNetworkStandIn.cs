// Stands in for a platform sign-in network and the game's provider over it (Google Play Games on
// Android, Game Center on iOS: sign-in, friends, leaderboards, achievements), not rebuilt. It never
// signs in by itself: DoLogin only counts the request. Only a test's own call to SignIn makes it
// signed in, with the local user and the friends the test gives.
using System.Collections.Generic;

public class SignInNetworkStandIn : ISocialProvider, ILeaderboardProvider, IAchievementProvider
{
    private readonly SocialUserInformation.SocialNetworkIdentifier network;
    private Entry me;
    private readonly List<ISocialEntry> friends = new List<ISocialEntry>();

    /// <summary>How many times DoLogin was called.</summary>
    public int LoginRequests { get; private set; }

    public SignInNetworkStandIn(SocialUserInformation.SocialNetworkIdentifier network)
    {
        this.network = network;
    }

    public SocialUserInformation.SocialNetworkIdentifier GetSocialNetworkIdentifier()
    {
        return network;
    }

    public bool IsSupported()
    {
        return true;
    }

    public bool IsLoggedIn()
    {
        return me != null;
    }

    /// <summary>The friends come with the sign-in, so they are fetched once signed in.</summary>
    public bool AreFriendsFetched()
    {
        return IsLoggedIn();
    }

    public void DoLogin()
    {
        LoginRequests++;
    }

    /// <summary>For tests: signs the local user in with the given friends (name by user id).</summary>
    public void SignIn(string userId, string name, IDictionary<string, string> friendNamesById)
    {
        me = new Entry(new SocialUserInformation(network, userId), name);
        friends.Clear();
        if (friendNamesById != null)
        {
            foreach (KeyValuePair<string, string> friend in friendNamesById)
            {
                friends.Add(new Entry(new SocialUserInformation(network, friend.Key), friend.Value));
            }
        }
    }

    public ISocialEntry GetMe()
    {
        return me;
    }

    /// <summary>A friend or the local user; null when signed out or unknown.</summary>
    public ISocialEntry GetEntry(SocialUserInformation uId)
    {
        if (me != null && me.UserInformation == uId)
        {
            return me;
        }
        foreach (ISocialEntry friend in friends)
        {
            if (friend.UserInformation == uId)
            {
                return friend;
            }
        }
        return null;
    }

    /// <summary>The friends while signed in, null while signed out.</summary>
    public IEnumerable<ISocialEntry> GetAllEntries()
    {
        return me == null ? null : new List<ISocialEntry>(friends);
    }

    private class Entry : ISocialEntry
    {
        public Entry(SocialUserInformation information, string name)
        {
            UserInformation = information;
            Name = name;
        }

        public string Name { get; private set; }

        public SocialUserInformation UserInformation { get; private set; }

        public override string ToString()
        {
            return Name + " (" + UserInformation.NetworkId + " " + UserInformation.UserID + ")";
        }
    }
}
