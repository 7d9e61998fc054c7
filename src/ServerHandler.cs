using System;
using System.Collections.Generic;
using Monsu.JSON;
using ServerStandIn;

/// <summary>
/// The game's connection to its server. Each request's answer comes back as a JSON object on a
/// later frame; when the connection is lost, or the answer cannot be read, the callback still
/// runs, with an object holding only an "error" key, so NetworkRequestHandler reports a failure.
/// </summary>
public class ServerHandler
{
    /// <summary>
    /// waitForAnswer is the caller's word that its screen waits on this answer; every answer comes
    /// on the next frame here, so both kinds of request are sent alike.
    /// </summary>
    public void DoRequest(GenericRequest request, Action<JSONObject> callback, bool waitForAnswer = false)
    {
        GameServer.Send(request.Path, request.Parameters.ToString(),
            (string answer) => {
                JSONObject json = JSONObject.Parse(answer);
                Answer(callback, json != null ? json : ErrorAnswer("unreadable answer to " + request.Path));
            },
            () => {
                Answer(callback, ErrorAnswer("connection lost"));
            });
    }

    /// <summary>
    /// Asks the server to send a gift request to a friend; the callback gets the friend's id on
    /// the network and whether the server took the request.
    /// </summary>
    public void SendGiftRequest(SocialUserInformation friend, Action<string, bool> callback)
    {
        List<Pair<string, JSONValue>> parameters = new List<Pair<string, JSONValue>>();
        parameters.Add(Pair.Of<string, JSONValue>("network", new JSONValue(friend.NetworkId.ToString())));
        parameters.Add(Pair.Of<string, JSONValue>("friendId", new JSONValue(friend.UserID)));
        DoRequest(new GenericRequest("social/giftrequest", parameters), (JSONObject json) => {
            bool sent = NetworkRequestHandler.CheckResponse(json, true);
            if (callback != null)
            {
                callback(friend.UserID, sent);
            }
        });
    }

    /// <summary>
    /// Asks the server for the game ids of users of the social networks. The answer's "users"
    /// array holds {"userId", "network", "id"} per known user; gotIds gets them by game id (null
    /// when the request failed) together with done, to run once they are taken in.
    /// </summary>
    public void TranslateSocialNetworkIdToWeldarixId(List<SocialUserInformation> socialIds, Action<Dictionary<string, SocialUserInformation>, Action> gotIds, Action done)
    {
        JSONArray users = new JSONArray();
        foreach (SocialUserInformation socialId in socialIds)
        {
            JSONObject user = new JSONObject();
            user.Add("network", new JSONValue(socialId.NetworkId.ToString()));
            user.Add("id", new JSONValue(socialId.UserID));
            users.Add(new JSONValue(user));
        }
        List<Pair<string, JSONValue>> parameters = new List<Pair<string, JSONValue>>();
        parameters.Add(Pair.Of<string, JSONValue>("users", new JSONValue(users)));
        DoRequest(new GenericRequest("social/translateids", parameters), (JSONObject json) => {
            Dictionary<string, SocialUserInformation> ids = null;
            if (NetworkRequestHandler.CheckResponse(json))
            {
                ids = new Dictionary<string, SocialUserInformation>();
                JSONArray known = json.GetArray("users");
                if (known != null)
                {
                    foreach (JSONValue value in known)
                    {
                        JSONObject user = value.Obj;
                        SocialUserInformation.SocialNetworkIdentifier network;
                        if (user != null && !string.IsNullOrEmpty(user.GetString("userId")) && Enum.TryParse(user.GetString("network"), out network) && !string.IsNullOrEmpty(user.GetString("id")))
                        {
                            ids[user.GetString("userId")] = new SocialUserInformation(network, user.GetString("id"));
                        }
                    }
                }
            }
            gotIds(ids, done);
        });
    }

    /// <summary>
    /// Binds the player's game account to its user id on the provider's network; the callback
    /// gets whether the server did.
    /// </summary>
    public void BindWithSocial(string socialId, ISocialProvider provider, Action<bool> callback)
    {
        List<Pair<string, JSONValue>> parameters = new List<Pair<string, JSONValue>>();
        parameters.Add(Pair.Of<string, JSONValue>("network", new JSONValue(provider.GetSocialNetworkIdentifier().ToString())));
        parameters.Add(Pair.Of<string, JSONValue>("id", new JSONValue(socialId)));
        DoRequest(new GenericRequest("social/bind", parameters), (JSONObject json) => {
            bool bound = NetworkRequestHandler.CheckResponse(json);
            if (callback != null)
            {
                callback(bound);
            }
        });
    }

    /// <summary>
    /// Exchanges a WeChat auth code for the player's WeChat open id ("openid" in the answer); the
    /// callback gets the open id and whether the exchange worked.
    /// </summary>
    public void GetWeChatOpenid(string code, Action<string, bool> callback)
    {
        DoRequest(new GenericRequest("wechat/openid", "code", code), (JSONObject json) => {
            string openid = NetworkRequestHandler.CheckResponse(json) ? json.GetString("openid") : null;
            callback(openid, !string.IsNullOrEmpty(openid));
        });
    }

    private static void Answer(Action<JSONObject> callback, JSONObject json)
    {
        if (callback != null)
        {
            callback(json);
        }
    }

    private static JSONObject ErrorAnswer(string error)
    {
        JSONObject json = new JSONObject();
        json.Add(NetworkRequestHandler.ErrorKey, new JSONValue(error));
        return json;
    }
}
