/*
 * Leaderboard panel. Each time it is enabled it refills a list of at least twenty rows from the
 * locally stored leaderboard and asks the network client for the player's own best score, which
 * arrives later through a Future. Highscore owns the rows and the sequence the list view follows;
 * ScoreRow holds one name and score as display text.
 */
using System.Collections.Generic;
using UnityEngine;
using FennoBex.UI;
using SynoRel.concurrent;
using SynoRel.observable;

using LeaderboardUtility;

public class HighscoreScreen : UIPanelElement
    {
        private static HighscoreScreen _instance;
        public static HighscoreScreen instance
        {
            get
            {
                return _instance ?? (_instance = new HighscoreScreen());
            }
        }

        private HighscoreScreen()
        {
            this.attachSubMap(highscore, null);

            this.attachSubMap(backButton, "backButton");
            backButton.setLeftClick(new Procedure(delegate () { MainGameStateController.instance.gotoMainMenu(); }));

            // Refreshes only when the panel turns on, so data is re-read on every visit.
            onEnable = delegate (bool b) { if (b) { GetHighscore(); GetMyHighscore(); } };
        }

        ButtonElement backButton = new ButtonElement();

        Highscore highscore = new Highscore();

        const string myScoreText = "scoreText";

        private void GetHighscore()
        {
            highscore.SetScores(LeaderboardIO.LoadScore());
        }

        private void GetMyHighscore()
        {
            Future<Score> getScore = NetClientWrapper.GetMyHighscore();
            // On failure the player's score text reads Unavailable; either callback may run after
            // the request has been sent and onEnter has moved on.
            getScore.onSuccess(new Procedure<Score>(delegate (Score score) { this[myScoreText] = score.score; }));
            getScore.onFailure(new Procedure<System.Exception>(delegate (System.Exception ex) { this[myScoreText] = "Unavailable"; }));
        }
    }

    public class Highscore : MutableMap<string, object>
    {
        public Highscore()
        {
            this.attachSubMap(scoreView, "highscoreList");

            // The view is bound to scoresList once, so SetScores edits that same sequence in place
            // instead of replacing it.
            scoreView.setSequence(scoresList);
        }

        UISequence<ScoreRow> scoreView = new UISequence<ScoreRow>();
        MutableSeq<ScoreRow> scoresList = new MutableSeq<ScoreRow>();

        public void SetScores(List<LeaderboardUtility.Score> scores)
        {
            // Clearing first means each call fully replaces the previous rows.
            scoresList.clear();

            foreach (var score in scores)
            {
                Debug.LogFormat("Adding score entry: {0} : {1}", score.name, score.score);
                scoresList.add(new ScoreRow(score));
            }

            // Pads with blank rows so the list has at least 20 entries: 3 scores give 3 filled
            // rows plus 17 empty ones, while more than 20 scores are all kept.
            while (scoresList.count < 20)
            {
                scoresList.add(new ScoreRow(new LeaderboardUtility.Score(string.Empty, 0)));
            }
        }
    }

    public class ScoreRow : MutableMap<string, object>
    {
        public ScoreRow(string name, int score)
        {
            this[nameText] = name;
            this[scoreText] = score.ToString();
        }

        public ScoreRow(LeaderboardUtility.Score score)
        {
            this[nameText] = score.name;
            this[scoreText] = score.score.ToString();
        }

        const string scoreText = "scoreText";
        const string nameText = "nameText";
    }
