using SynoRel;
using UnityEngine;

/// <summary>
/// The start of the program, held by the first scene beside UILoader. It builds the game's
/// states when it wakes and enters the main menu when it starts.
/// </summary>
public class MainGameStateController : MonoBehaviour
{
    public static MainGameStateController instance { get; private set; }

    public GameStateMachine<MainGameState> stateMachine { get; private set; }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        stateMachine = new GameStateMachine<MainGameState>();
        new MainMenuState(stateMachine);
        new TutorialState(stateMachine);
        new DungeonGameState(stateMachine);
        new DungeonResultGameState(stateMachine);
        new HighscoreState(stateMachine);
        new MethodTestState(stateMachine);
    }

    private void Start()
    {
        gotoMainMenu();
    }

    public void gotoMainMenu()
    {
        stateMachine.changeState(MainGameState.MainMenu, null);
    }

    public void gotoTutorial()
    {
        stateMachine.changeState(MainGameState.Tutorial, null);
    }

    public void gotoGame()
    {
        stateMachine.changeState(MainGameState.Game, null);
    }

    public void gotoHighscores()
    {
        stateMachine.changeState(MainGameState.Highscore, null);
    }
}
