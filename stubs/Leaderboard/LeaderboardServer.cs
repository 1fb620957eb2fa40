// Stand-in for the game's online leaderboard service. There is no server here: this keeps, in
// this process, the scores each logged-in player (a session) submitted.
using System;
using System.Collections.Generic;

namespace Leaderboard
{
    public static class LeaderboardServer
    {
        private static readonly Dictionary<string, List<KeyValuePair<string, int>>> scores =
            new Dictionary<string, List<KeyValuePair<string, int>>>();

        /// <summary>
        /// Starts a new player session and returns its token.
        /// </summary>
        public static string Login()
        {
            lock (scores)
            {
                var session = Guid.NewGuid().ToString("N");
                scores[session] = new List<KeyValuePair<string, int>>();
                return session;
            }
        }

        /// <summary>
        /// False for an unknown session.
        /// </summary>
        public static bool SubmitScore(string session, string name, int score)
        {
            lock (scores)
            {
                List<KeyValuePair<string, int>> list;
                if (!scores.TryGetValue(session, out list)) return false;
                list.Add(new KeyValuePair<string, int>(name, score));
                return true;
            }
        }

        /// <summary>
        /// The session's highest score; false when the session is unknown or submitted nothing.
        /// </summary>
        public static bool TryGetBestScore(string session, out string name, out int score)
        {
            lock (scores)
            {
                name = null;
                score = 0;
                List<KeyValuePair<string, int>> list;
                if (!scores.TryGetValue(session, out list) || list.Count == 0) return false;
                var best = list[0];
                foreach (var entry in list)
                {
                    if (entry.Value > best.Value) best = entry;
                }
                name = best.Key;
                score = best.Value;
                return true;
            }
        }
    }
}
