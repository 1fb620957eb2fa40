/*
 * Singleton main menu panel with play, highscore and test buttons, each handing control to
 * MainGameStateController, plus a label showing the application version.
 */
using SynoRel.concurrent;
using FennoBex.UI;
using UnityEngine;

using ValueChanged = System.Action<object, object>;

public class MainMenuUI : UIPanelElement
{
    private static MainMenuUI _instance;
    public static MainMenuUI instance
    {
        get
        {
            return _instance ?? (_instance = new MainMenuUI());
        }
    }

    private MainMenuUI()
    {
        this.attachSubMap(playButton, "playButton");
        this.attachSubMap(highscoreButton, "highscoreButton");

        playButton.setLeftClick(new Procedure(play));
        highscoreButton.setLeftClick(new Procedure(highscore));

        this.attachSubMap(testButton, "testButton");

        // The test button changes state directly on the state machine with no parameter, instead
        // of through a controller helper like the other buttons.
        testButton.setLeftClick(new Procedure(delegate() { MainGameStateController.instance.stateMachine.changeState(MainGameState.Testing, null); }));

        // Set once in the constructor, so the label holds the version read when the panel is first
        // created.
        this[verText] = Application.version;
    }

    ButtonElement playButton = new ButtonElement();
    ButtonElement highscoreButton = new ButtonElement();
    ButtonElement testButton = new ButtonElement();

    const string verText = "verText";

    private void play()
    {
        Debug.Log("Play");

        // Play goes through the tutorial first; TutorialUI then moves on to the game.
        MainGameStateController.instance.gotoTutorial();
    }

    private void highscore()
    {
        Debug.Log("Highscore");

        MainGameStateController.instance.gotoHighscores();
    }
}
