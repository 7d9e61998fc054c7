// Stands in for the game's server (not rebuilt): it answers a request path from a response file in
// a folder the run names (request "pvp/match" reads "<ResponseFolder>/pvp/match.json"), a frame
// later, as an answer over the network would come. With no folder, or no file for the path, the
// request fails as a lost connection would. No address is used or kept anywhere.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ServerStandIn
{
    /// <summary>
    /// One request the server received: its path and its JSON body.
    /// </summary>
    public class ServerRequest
    {
        public string Path { get; private set; }
        public string Body { get; private set; }

        /// <summary>False when the request met a lost connection.</summary>
        public bool Answered { get; private set; }

        internal ServerRequest(string path, string body, bool answered)
        {
            Path = path;
            Body = body;
            Answered = answered;
        }

        public override string ToString()
        {
            return Path + " " + Body + (Answered ? "" : " (connection lost)");
        }
    }

    public static class GameServer
    {
        private static readonly List<ServerRequest> received = new List<ServerRequest>();

        /// <summary>
        /// The folder of response files the run names; null or a missing folder is no server.
        /// </summary>
        public static string ResponseFolder { get; set; }

        /// <summary>
        /// Every request sent, oldest first, answered or not.
        /// </summary>
        public static IReadOnlyList<ServerRequest> ReceivedRequests
        {
            get { return received; }
        }

        public static void ClearReceivedRequests()
        {
            received.Clear();
        }

        /// <summary>
        /// Sends a request. On a later frame of the engine loop either answered gets the response
        /// text or connectionLost is called.
        /// </summary>
        public static void Send(string path, string body, Action<string> answered, Action connectionLost)
        {
            string response = ReadResponse(path);
            received.Add(new ServerRequest(path, body, response != null));
            GameServerConnection.Get().Deliver(response, answered, connectionLost);
        }

        private static string ReadResponse(string path)
        {
            if (string.IsNullOrEmpty(ResponseFolder) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Trim('/').Split('/');
            foreach (string part in parts)
            {
                if (part.Length == 0 || part == "." || part == ".." || part.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    return null;
                }
            }
            string file = System.IO.Path.Combine(ResponseFolder, System.IO.Path.Combine(parts) + ".json");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }

    /// <summary>
    /// The connection's end inside the game: a scene object that hands answers over on the frame
    /// after they were sent. Clearing the scene drops the answers still on their way.
    /// </summary>
    internal class GameServerConnection : MonoBehaviour
    {
        private class Pending
        {
            public int sentFrame;
            public string response;
            public Action<string> answered;
            public Action connectionLost;
        }

        private static GameServerConnection current;

        private readonly List<Pending> pending = new List<Pending>();

        internal static GameServerConnection Get()
        {
            if (current == null)
            {
                GameObject go = new GameObject("GameServerConnection");
                DontDestroyOnLoad(go);
                current = go.AddComponent<GameServerConnection>();
            }
            return current;
        }

        internal void Deliver(string response, Action<string> answered, Action connectionLost)
        {
            pending.Add(new Pending
            {
                sentFrame = Time.frameCount,
                response = response,
                answered = answered,
                connectionLost = connectionLost,
            });
        }

        private void Update()
        {
            // One at a time, taken off the list before its callback runs: a callback that throws
            // leaves the answers after it for the next frame.
            Pending p;
            while ((p = pending.Find(x => x.sentFrame < Time.frameCount)) != null)
            {
                pending.Remove(p);
                if (p.response != null)
                {
                    if (p.answered != null)
                    {
                        p.answered(p.response);
                    }
                }
                else if (p.connectionLost != null)
                {
                    p.connectionLost();
                }
            }
        }
    }
}
