/*
 * Game-state handler for the main play phase. On entry it makes sure the Game scene is active,
 * finds the GameMain object, counts the play in saved preferences, and resets and shows the
 * in-game UI. On exit it tears the session down and loads the Intermission scene. The GameMain it
 * exposes is what GameUI and DevOptionScreen use to pause and unpause play.
 */
using GameResources;
using UnityEngine;
using UnityEngine.SceneManagement;
using SELVARIA;
using SynoRel.concurrent;
using SynoRel;
using FennoBex.loader;

public class DungeonGameState : GameFlowState<MainGameState>
{
    public DungeonGameState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
    {
        // The static instance points at the most recently constructed state, so UI code can reach
        // gameMain without a state-machine reference.
        instance = this;
    }

    public static DungeonGameState instance { get; private set; }

    public override MainGameState gameState
    {
        get
        {
            return MainGameState.Game;
        }
    }

    private GameMain _gameMain;

    public GameMain gameMain
    {
        get { return _gameMain; }
        private set { _gameMain = value; }
    }

    public override void onEnter(StateParam param, MainGameState prevState)
    {
        Debug.Log("Entering: " + gameState);

        var scene = SceneManager.GetActiveScene();

        if (scene.name != "Game")
        {
            Debug.Log("Coming from outside Game scene! Loading Game scene...");
            Future<bool> loading = LocalResourceLoader.instance.loadSceneAsync("Game", LoadSceneMode.Single);
            // On this path gameMain is only assigned once the load succeeds and this callback
            // runs, after onEnter has returned.
            loading.onSuccess(new Procedure<bool>(delegate (bool succ) {
                GameObject gmObj = GameObject.Find("GameMain");
                if (gmObj != null)
                {
                    gameMain = gmObj.GetComponent<GameMain>();
                    Debug.Log(gameMain != null);
                }
                else
                {
                    throw new System.Exception("Something VERY BAD HAPPENED: gameMain not found!");
                }
            }));
        }
        else
        {
            gameMain = GameObject.Find("GameMain").GetComponent<GameMain>();
        }
        
        // Increment the counter by 1
        PlayerPrefsWrapper.IncrementGameCounter();

        GameUI.instance.ResetUI();
        GameUI.instance.showPanel();
    }

    public override void onExit(MainGameState nextState)
    {
        Debug.Log("Leaving: " + gameState);
        // CleanUp must run before the reference is cleared, since gameMain is the only path to the
        // manager here.
        gameMain.manager.CleanUp();
        gameMain = null;

        GameUI.instance.hidePanel();

        SceneManager.LoadScene("Intermission", LoadSceneMode.Single);

        // Also hides the dev panel in case the session ends while it is open.
        DevOptionScreen.instance.hidePanel();
    }
}
