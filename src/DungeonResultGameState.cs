/*
 * Result-phase state. On entry it requests an interstitial ad, shows the result panel and, when
 * arriving from the Game state, passes the final score through; on exit it hides the panel.
 */
using GameResources;
using UnityEngine;
using UnityEngine.SceneManagement;
using SELVARIA;
using SynoRel.concurrent;
using SynoRel;

public class DungeonResultGameState : GameFlowState<MainGameState>
{
    public DungeonResultGameState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
    {
        instance = this;
    }

    public static DungeonResultGameState instance { get; private set; }

    public override MainGameState gameState
    {
        get
        {
            return MainGameState.Result;
        }
    }

    public override void onEnter(StateParam param, MainGameState prevState)
    {
        AdMobManager.instance.ShowInterstitial();

        Debug.Log("Entering: " + gameState);

        ResultUI.instance.showPanel();

        if (prevState == MainGameState.Game)
        {
            // When coming from Game, param must be a ResultParam or the cast throws; entries from
            // other states skip this and set no new score.
            ResultParam resultParam = (ResultParam)param;
            ResultUI.instance.SetScore(resultParam.score);
        }
    }

    public override void onExit(MainGameState nextState)
    {
        Debug.Log("Leaving: " + gameState);
        
        ResultUI.instance.hidePanel();
    }
}
