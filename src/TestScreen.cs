/*
 * Singleton panel of test buttons for the network client: logging in, submitting a fixed sample
 * score of 3000, and fetching the player's own highscore, whose result or error message is only
 * written to the log. The back button returns to the main menu through the state machine.
 */
using SynoRel.concurrent;
using FennoBex.UI;
using UnityEngine;

using LeaderboardUtility;

using ValueChanged = System.Action<object, object>;

public class TestScreen : UIPanelElement
{
    private static TestScreen _instance;
    public static TestScreen instance
    {
        get
        {
            return _instance ?? (_instance = new TestScreen());
        }
    }

    private TestScreen()
    {
        this.attachSubMap(loginButton, "loginButton");
        loginButton.setLeftClick(new Procedure(delegate () { NetClientWrapper.Login(); }));

        this.attachSubMap(submitScoreButton, "submitScoreButton");
        submitScoreButton.setLeftClick(new Procedure(delegate ()
        {
            NetClientWrapper.SubmitScore(new Score("Sample Player", 3000));
        }));

        this.attachSubMap(highscoreButton, "highscoreButton");
        highscoreButton.setLeftClick(new Procedure(delegate ()
        {
            // The fetch is asynchronous, so the log lines appear only when the Future completes,
            // with separate handlers for success and failure.
            var getHighscoreFuture = NetClientWrapper.GetMyHighscore();
            getHighscoreFuture.onSuccess(new Procedure<Score>(delegate (Score score) { Debug.Log("Name: " + score.name + ", Score: " + score.score); }));
            getHighscoreFuture.onFailure(new Procedure<System.Exception>(delegate (System.Exception ex) { Debug.Log(ex.Message); }));
        }));

        this.attachSubMap(backButton, "backButton");
        // Changes state directly with no parameter, leaving the Testing state for MainMenu.
        backButton.setLeftClick(new Procedure(delegate () { MainGameStateController.instance.stateMachine.changeState(MainGameState.MainMenu, null); }));
    }

    ButtonElement submitScoreButton = new ButtonElement();
    ButtonElement highscoreButton = new ButtonElement();

    ButtonElement loginButton = new ButtonElement();

    ButtonElement backButton = new ButtonElement();
}
