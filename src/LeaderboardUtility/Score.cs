/*
 * Holds one leaderboard entry: a player's name with its integer score.
 */
namespace LeaderboardUtility
{
    public class Score
    {
        public string name;
        public int score;

        public Score(string name, int score)
        {
            this.name = name;
            this.score = score;
        }
    }
}
