using System.Collections.Generic;
using System.IO;
using System.Linq;
using LeaderboardUtility;
using UnityEngine;

/// <summary>
/// The local leaderboard: a file in Application.persistentDataPath, a line a score
/// ("score TAB name").
/// </summary>
public static class LeaderboardIO
{
    private static string path
    {
        get { return Path.Combine(Application.persistentDataPath, "leaderboard.txt"); }
    }

    public static void AddScore(Score score)
    {
        var name = (score.name ?? string.Empty).Replace('\n', ' ').Replace('\r', ' ');
        File.AppendAllText(path, score.score + "\t" + name + "\n");
    }

    /// <summary>
    /// Every saved score, highest first; an empty list when there are none.
    /// </summary>
    public static List<Score> LoadScore()
    {
        if (!File.Exists(path))
        {
            return new List<Score>();
        }

        return File.ReadAllLines(path)
            .Select(line => line.Split(new[] { '\t' }, 2))
            .Where(parts => parts.Length == 2)
            .Select(parts => new Score(parts[1], int.Parse(parts[0])))
            .OrderByDescending(s => s.score)
            .ToList();
    }
}
