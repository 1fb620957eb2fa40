using System;
using Leaderboard;
using SynoRel.concurrent;

namespace LeaderboardUtility
{
    /// <summary>
    /// The game's client of its online leaderboard: one session, made by Login.
    /// </summary>
    public static class NetClientWrapper
    {
        private static string session;

        public static void Login()
        {
            session = LeaderboardServer.Login();
        }

        public static void SubmitScore(Score score)
        {
            if (session == null)
            {
                UnityEngine.Debug.Log("SubmitScore: not logged in");
                return;
            }
            LeaderboardServer.SubmitScore(session, score.name, score.score);
        }

        /// <summary>
        /// The player's best submitted score; fails when not logged in or nothing was submitted.
        /// </summary>
        public static Future<Score> GetMyHighscore()
        {
            var promise = new Promise<Score>();
            string name;
            int score;
            if (session == null)
            {
                promise.reject(new Exception("Not logged in"));
            }
            else if (!LeaderboardServer.TryGetBestScore(session, out name, out score))
            {
                promise.reject(new Exception("No score submitted"));
            }
            else
            {
                promise.resolve(new Score(name, score));
            }
            return promise.future;
        }
    }
}
